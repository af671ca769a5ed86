/*
 * Base for plans that a wave applies to a scenario: it carries the side, phase and player number
 * read from JSON, and SetPlan is the hook that subclasses override to add their instructions; here
 * it adds nothing.
 */
using EvtaRel;
using EvtaRel.Duel.Scenario;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.StageFactory
{
    public class WavePlanData
    {
        protected enum PlayerSide
        {
            MyPlayer,
            OpponentPlayer,
            Neutral,
            Unoccupied
        }

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        protected PlayerSide? playerSide = null;
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public Phase? Phase = null;
        [JsonProperty]
        public PlayerNo? playerNo { get; set; } = null;
        [JsonProperty]
        protected int Interval = 0;

        public WavePlanData() { }

        /// <summary>
        /// A set playerSide wins over any playerNo read from JSON: with MyPlayerNo P,
        /// OpponentPlayer gives P.GetOppositePlayerNo(), while Neutral and Unoccupied give those
        /// fixed values. With no side, a playerNo read from JSON is kept, and only when that is
        /// also null is defaultPlayerNo used.
        /// </summary>
        public void InitPlayerNo(PlayerNo MyPlayerNo, PlayerNo defaultPlayerNo)
        {
            if (playerSide != null)
            {
                switch (playerSide.Value)
                {
                    case PlayerSide.MyPlayer:
                        playerNo = MyPlayerNo;
                        break;
                    case PlayerSide.OpponentPlayer:
                        playerNo = MyPlayerNo.GetOppositePlayerNo();
                        break;
                    case PlayerSide.Neutral:
                        playerNo = PlayerNo.Neutral;
                        break;
                    case PlayerSide.Unoccupied:
                        playerNo = PlayerNo.Unoccupied;
                        break;
                }
            }
            else if (playerNo == null)
            {
                playerNo = defaultPlayerNo;
            }
        }


        public virtual void SetPlan(Scenario scenario, int waveTurn, EvtaRel.Duel.Wave.Number WaveNumber)
        {
            // do nothing
        }
	}
}
