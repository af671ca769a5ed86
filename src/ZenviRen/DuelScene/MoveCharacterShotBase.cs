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
        /// 移動先スロットから報酬が取得できた場合のデバッグ表示用ログの生成
        /// </summary>
        public void CreateBattleLogMessage(EvtaRel.Duel.Duel duel, int cardID, int getResourceCount)
        {
            var player = duel.FindCardDesc(cardID);
            var message = default(string);
            switch (player.Ownership)
            {
                case OwnershipType.Main:
                case OwnershipType.Reinforcement:
                    // Only main and reinforcement cards get a message; any other ownership leaves
                    // it null.
                    message = BattleLogFactory.Move(player.Name, getResourceCount);
                    break;
                default:
                    break;
            }
            // デバッグログ表示用メッセージ反映
            messages.Add(duration, new ShowBattleLog(message));
        }
    }
}
