/*
 * Starts a duel by returning executions instead of changing the duel directly. In PvP, Process
 * first queues the caller's ready flag, and once the single-player or multiplayer readiness check
 * passes it appends everything StartDuel builds. StartDuel calculates on a clone, so shuffled
 * libraries can be read while the opening draws are worked out, and the real duel is untouched
 * until the returned executions run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

// 対戦の開始(キャラ召喚ハンドリングもここでやる)
namespace EvtaRel.Duel.Action
{
    public class DuelActionStartDuel : DuelActionBase
    {
        public DuelActionStartDuel(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            // Only a duel still at turn 0 can be started; the queued SetTurn(1) makes later start
            // requests fail here once it has run.
            if (duel.Turn != 0)
                return false;

            return true;
        }

        protected List<IExecution> StartDuel(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();
            // The clone is scratch state for the calculations below; only the SetPlayerLibrary
            // executions are applied to it, so it holds shuffled libraries but none of the other
            // queued executions.
            Duel copiedDuel = duel.Clone() as Duel;
            executions.Add(new SetDuelFlag(DuelFlag.DuelStarted, true));
            executions.Add(new CoinToss(PlayerNo.Player1));

            // Index 0 belongs to Player1 and index 1 to Player2; a count of 0 or less queues
            // nothing, and a positive count is passed as both arguments of SetPlayerResourceCount.
            if (duel.InitialPlayerResource[0] > 0)
                executions.Add(new SetPlayerResourceCount(PlayerNo.Player1, duel.InitialPlayerResource[0],
                                                           duel.InitialPlayerResource[0]));
            if (duel.InitialPlayerResource[1] > 0)
                executions.Add(new SetPlayerResourceCount(PlayerNo.Player2, duel.InitialPlayerResource[1],
                                                           duel.InitialPlayerResource[1]));

            // ****状態から**** デッキをセットして初期化する
            List<PlayerNo> pnos = new List<PlayerNo>() {PlayerNo.Player1, PlayerNo.Player2};
            var rnd = new System.Random();
            foreach (PlayerNo pno in pnos)
            {
                Player player = duel.GetPlayer(pno);
                // Each player gets a separate seed from 0 to 9999, drawn from one Random created
                // without a seed.
                int seed = rnd.Next(0, 10000);
                var library = player.GetLibrary();
                List<CardDesc> cardsInLibrary =
                    DuelCalculator.InitialShuffleCardDesc(copiedDuel, pno, library.GetCardList(), seed);
                List<int> cardsIds = cardsInLibrary.Select(cardDesc => cardDesc.CardId).ToList();
                var setLibraryExecution = new SetPlayerLibrary(pno, cardsIds);
                executions.Add(setLibraryExecution);
                // Applying it to the clone here is what lets DrawFirst pick card IDs from the
                // shuffled order rather than the original deck order.
                setLibraryExecution.Execute(copiedDuel); // 初期シャッフルは計算前に行う
            }

            // ***移動
            executions.AddRange(DuelCalculator.CreateDropCosmicCubeExecutions(copiedDuel, playerNo, 2));

            // チャレンジモードだったらペナルティを掛ける
            if (duel.DuelType == DuelParameter.DuelType.Challenge)
            {
                executions.Add(new SetAIPanelty(duel.AIPanelty));

                // プレイヤーのHPを減らす
                var player = duel.GetPlayer(PlayerNo.Player1);
                var playerHp = player.HP;
                var playerMaxHp = player.MaxHp;
                if (player.HP < player.MaxHp)
                {
                    // The shortfall is passed together with the current HP; e.g. MaxHp 30 and HP
                    // 22 gives 8, while a player at full HP queues nothing.
                    int sulfer = player.MaxHp - player.HP;
                    executions.Add(new SetLeaderHpByChallengePenalty(PlayerNo.Player1, playerHp, sulfer));
                }
            }

            // Works out one player's opening draw against the clone and queues a single DrawCard;
            // that DrawCard is not applied to the clone, so Player2's draw is calculated without
            // Player1's.
            Action<PlayerNo, int> DrawFirst = (pno, maxDrawCount) =>
                                              {
                                                  Player player = copiedDuel.GetPlayer(pno);

                                                  // ドローできるかのチェック(エリアスなどで、ドロー不可な時)
                                                  if (copiedDuel.HasFlag(DuelFlag.DisableAutoDraw) ||
                                                      player.HasFlag(PlayerFlag.DisableAutoDraw))
                                                      return;

                                                  List<int> drawIds = new List<int>();

                                                  // ドロー禁止リストがあればチェックする
                                                  List<CardDesc> library = new List<CardDesc>();
                                                  // Filtering a copy of the list means removing
                                                  // excluded names never changes the real library; the
                                                  // exclusion list is read from the original duel.
                                                  library.AddRange(player.GetLibrary().GetCardList());
                                                  if (duel.NotToDrawCardsList != null)
                                                      library.RemoveAll(cardDesc =>
                                                                         duel.NotToDrawCardsList.Contains(
                                                                             cardDesc.Name));

                                                  // 何枚引きたいか
                                                  var needDrawCount = maxDrawCount - player.GetHand().Count;

                                                  // Cards come from the front of the filtered list:
                                                  // with maxDrawCount 4 and an empty hand, the first
                                                  // four non-excluded cards are taken; a hand of 4 or
                                                  // more makes needDrawCount 0 or negative and picks
                                                  // nothing.
                                                  for (int i = 0; i < Math.Min(needDrawCount, library.Count); i++)
                                                      drawIds.Add(library[i].CardId);

                                                  // Uses the unfiltered library size minus the
                                                  // requested count, not the number picked; e.g. 30
                                                  // cards and a need of 4 give 26, and with
                                                  // MaxHandAfterDraw 6 both remain and stop become 6.
                                                  int leftInLibrary = player.GetLibrary().Count - needDrawCount;
                                                  int remain = Math.Min(leftInLibrary,
                                                                        player.GetHand().MaxHandAfterDraw);

                                                  int stop =
                                                      Math.Min(leftInLibrary, remain); // マックスまで届かない場合を考慮

                                                  executions.Add(new DrawCard(pno, drawIds, stop, false));
                                              };

            DrawFirst(PlayerNo.Player1, 4);
            DrawFirst(PlayerNo.Player2, 4);

            #region ----<< TUTORIAL実装 >>----

            var now = DateTime.UtcNow;
            // ターン開始時間
            executions.Add(new SetDuelTimerStartTime(now));
            // Turn 1 is always queued on Player1's side in TurnBeginPhase, after the timer start
            // stamped with the current UTC time.
            executions.Add(new SetTurn(1));
            executions.Add(new SetTurnSide(PlayerNo.Player1));
            executions.Add(new SetPhase(PlayerNo.Player1, Phase.TurnBeginPhase));

            #endregion----<< TUTORIAL実装 >>----

            return executions;
        }

        private bool IsSingleplayReady(Duel duel)
        {
            // Single play starts only when the request comes from the local player's own side.
            return (!duel.DuelType.IsPvp() && playerNo == duel.MyPlayerNo); // シングルプレイでは自分が呼んだ時
        }

        private bool IsMultiplayReady(Duel duel)
        {
            DuelFlag targetFlag =
                playerNo == PlayerNo.Player1 ? DuelFlag.Player2Ready : DuelFlag.Player1Ready;
            // Each side checks the other side's ready flag, so whoever arrives second triggers the
            // start.
            return duel.Flags.Contains(targetFlag); // マルチプレイでは相手のフラグがすでにたっていたら開始する
        }

        public override List<IExecution> Process(Duel duel)
        {
            List<IExecution> executions = new List<IExecution>();

            // PvPなら片方が用意できた設定して抜ける
            // このときはまだ特殊な状態で抜けているので、片方が用意できてるかどうか
            if (duel.DuelType.IsPvp())
            {
                // The readiness check below reads flags already on the duel, not this queued one,
                // so the first side to arrive returns only its own flag.
                DuelFlag targetFlag =
                    playerNo == PlayerNo.Player1 ? DuelFlag.Player1Ready : DuelFlag.Player2Ready;
                executions.Add(new SetDuelFlag(targetFlag, true)); // フラグをたてる。状態から
            }

            if (IsSingleplayReady(duel) || IsMultiplayReady(duel))
                executions.AddRange(StartDuel(duel));

            return executions;
        }
    }
}
