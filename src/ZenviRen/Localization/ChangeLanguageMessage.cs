/*
 * Carries a single Language value as a MessageBase subclass, with no behaviour.
 */
using Melvezo;

namespace ZenviRen.Localization
{
    public class ChangeLanguageMessage : MessageBase
    {
        public Language language;
    }
}
