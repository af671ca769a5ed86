using ZenviRen.Data;
using EvtaRel.Duel;
using Melvezo;

namespace ZenviRen.Presentation
{
    public class DoctorStrangeShieldMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// ConditionID tells the view which condition this shield belongs to.
        /// </summary>
        public int ConditionID;
    }
}
