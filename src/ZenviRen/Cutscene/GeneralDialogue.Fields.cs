using System.Collections.Generic;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// Templates and the spotlight of the general dialogue.
    /// </summary>
    public partial class GeneralDialogue
    {
        private readonly Dictionary<CharacterBoxBattlefieldType, CharacterBoxTemplate> templates;
        private Spotlight spotlight;
    }
}
