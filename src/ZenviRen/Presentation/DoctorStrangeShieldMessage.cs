/*
 * Doctor Strange shield message that adds a condition id to the base trigger fields.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using Melvezo;

namespace ZenviRen.Presentation
{
    public class DoctorStrangeShieldMessage : TriggerPresentationMessageBase
    {
        public int ConditionID;
    }
}
