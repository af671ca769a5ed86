/*
 * Adds the list of character removals that go with the portal's disappear step.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class CalamitousPortalDisappearTriggerMessage : TriggerPresentationMessageBase
    {
        public List<RemoveCharacter> RemoveCharacters;
    }
}
