using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Base for move steps, with a battle log entry for resources gained on the destination slot.
    /// </summary>
    public abstract class MoveCharacterShotBase : PresentationShotBase
    {
        /// <summary>
        /// The move itself (moveAction null: the default swap move), with the battle log when
        /// the execution asks for one; with the default move it lasts the swap time.
        /// </summary>
        protected void AddMove(EvtaRel.Duel.Duel duel, int cardID, SlotEnum startSlotEnum, SlotEnum targetSlotEnum, bool isMessaging, int getResourceCount,
            System.Func<Character, UnityEngine.Vector3, DG.Tweening.Tween> moveAction = null)
        {
            messages.Add(duration, new MoveCharacterMessage { CardID = cardID, StartSlotEnum = startSlotEnum, TargetSlotEnum = targetSlotEnum, MoveAction = moveAction });
            if (isMessaging)
                CreateBattleLogMessage(duel, cardID, getResourceCount);
            if (moveAction == null)
                duration += ZenviRen.Data.DB.PresentationDataRepository.Data.Character.CharacterSwapDuration;
        }

        /// <summary>
        /// 移動先スロットから報酬が取得できた場合のデバッグ表示用ログの生成
        /// </summary>
        public void CreateBattleLogMessage(EvtaRel.Duel.Duel duel, int cardID, int getResourceCount)
        {
            var player = duel.FindCardDesc(cardID);
            var message = default(string);
            // Only cards of the deck get a message; a token leaves it null.
            if (!player.IsToken)
                message = BattleLogFactory.Move(player.Name, getResourceCount);
            // デバッグログ表示用メッセージ反映
            messages.Add(duration, new ShowBattleLog(message));
        }
    }
}
