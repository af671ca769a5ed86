/*
 * Lays out the duel board's leader targets and card stacks under the "SlotLayer" child when
 * Initialize is called. Each side's leader-target children are spread symmetrically around zero
 * along x, one per board column, with a separate vertical offset per side. The two card stacks sit
 * point-mirrored through the layer origin. The inspector fields below set gaps, spread and
 * offsets.
 */
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class Battlefield : MonoBehaviour
    {
        /// <summary>
        /// Spacing between neighbouring lanes before LeaderTargetDistribution scales the result.
        /// </summary>
        public float LaneGap = 1f;
        public float LeaderTargetDistribution = 1f;
        public float MyLeaderTargetOffset;
        public float OpponentLeaderTargetOffset;
        public Vector2 CardstackOffset;

        public void Initialize(PlayerNo myPlayerNo)
        {
            var slotLayer = transform.FindChildByName("SlotLayer");
            var myLeaderTargets = slotLayer.FindChildByName("MyLeaderTargets");
            var opponentLeaderTargets = slotLayer.FindChildByName("OpponentLeaderTargets");
            InitializeLeaderTargets(myLeaderTargets, opponentLeaderTargets);

            var myCardstack = slotLayer.FindChildByName("MyCardstack");
            var opponentCardstack = slotLayer.FindChildByName("OpponentCardstack");
            InitializeCardstack(myCardstack, opponentCardstack);
        }

        private void InitializeLeaderTargets(Transform myLeaderTargets, Transform opponentLeaderTargets)
        {
            myLeaderTargets.localPosition = new Vector3(0, MyLeaderTargetOffset);
            // The container must have at least Column children, since GetChild throws on an
            // out-of-range index.
            for (int i = 0; i < EvtaRel.Duel.Battlefield.Column; i++)
            {
                var target = myLeaderTargets.GetChild(i);
                // Centers the lanes on zero: with Column 3 and LaneGap 1, i = 0, 1, 2 give -1, 0
                // and 1, then each is multiplied by LeaderTargetDistribution.
                float distanceFromCenter = i * LaneGap - (EvtaRel.Duel.Battlefield.Column - 1) * LaneGap / 2;
                target.localPosition = new Vector3(distanceFromCenter * LeaderTargetDistribution, 0);
            }


            // The opponent row uses the same x spread as our row; only its vertical offset
            // differs.
            opponentLeaderTargets.localPosition = new Vector3(0, OpponentLeaderTargetOffset);
            for (int i = 0; i < EvtaRel.Duel.Battlefield.Column; i++)
            {
                var target = opponentLeaderTargets.GetChild(i);
                float distanceFromCenter = i * LaneGap - (EvtaRel.Duel.Battlefield.Column - 1) * LaneGap / 2;
                target.localPosition = new Vector3(distanceFromCenter * LeaderTargetDistribution, 0);
            }
        }

        private void InitializeCardstack(Transform myCardstack, Transform opponentCardstack)
        {
            myCardstack.localPosition = new Vector3(CardstackOffset.x, CardstackOffset.y);
            // Negating the whole vector mirrors the stack through the origin: an offset of (2, -1)
            // puts our stack at (2, -1) and the opponent's at (-2, 1).
            opponentCardstack.localPosition = -new Vector3(CardstackOffset.x, CardstackOffset.y);
        }
    }
}
