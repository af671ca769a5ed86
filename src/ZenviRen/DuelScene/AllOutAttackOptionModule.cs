/*
 * Keeps on/off flags for the all-out battleline attack, one per BattlelineAttackType, and works
 * them out for one side of a duel. Reset sets every enum value to false, and registration runs
 * Reset. SetOption and GetOption write and read the same dictionary. DetermineOptions builds a
 * mode name from the viewing side and the duel type, and uses the player's level to choose the
 * option table. It then turns the table cells into flags. It only ever sets flags to true, so call
 * Reset first to clear flags left from an earlier decision.
 */
using EvtaRel.Duel;
using Melvezo;
using MVTCG.Network;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZenviRen.DuelScene
{
    public class AllOutAttackOptionModule : Module
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool lockOption;

        private Dictionary<BattlelineAttackType, bool> allOutAttackTypes
            = new Dictionary<BattlelineAttackType, bool>();

        public AllOutAttackOptionModule() { }

        public bool LockOption { get => lockOption; set => lockOption = value; }

        public override void OnRegistered()
        {
            // Gives every defined BattlelineAttackType an entry, so GetOption always finds a key
            // for these values.
            Reset();
        }

        public void SetOption(BattlelineAttackType type, bool active)
        {
            // Indexer assignment adds a missing key or overwrites an existing one, so the last
            // call for a type wins.
            allOutAttackTypes[type] = active;
        }

        public bool GetOption(BattlelineAttackType type)
        {
            // The indexer throws KeyNotFoundException for a type with no entry; after Reset, every
            // defined value has one.
            return allOutAttackTypes[type];
        }

        public void Reset()
        {
            foreach (BattlelineAttackType type in System.Enum.GetValues(typeof(BattlelineAttackType)))
            {
                allOutAttackTypes[type] = false;
            }
        }
        private int GetPlayerLevel()
        {
            var negent = GameSystem.FindModule<ServerDataModule>();
            // Any exception while reading the level falls back to level 0, and that level still
            // chooses the mode table.
            try
            {
                return negent.User.LevelAndExp.TryRead().level;
            }
            catch
            {
                return 0;
            }
        }

        public void DetermineOptions(Duel duel, EvtaRel.PlayerNo playerNo, bool leaderDead)
        {
            // Simple mode sets the three disable flags and returns before any table lookup, so
            // UseLastCharacterPanel keeps its current value.
            if (duel.Flags.Contains(DuelFlag.UseSimpleAllOutAttack))
            {
                this.SetOption(BattlelineAttackType.DisableLeaderPopup, true);
                this.SetOption(BattlelineAttackType.DisableGroupPanel, true);
                this.SetOption(BattlelineAttackType.DisableCharacterPanel, true);
                return;
            }

            var playerType = duel.MyPlayerNo == playerNo ? "My" : "Enemy";
            var contentsType = string.Empty;

            switch (duel.DuelType)
            {
                case DuelParameter.DuelType.RandomPVP:
                case DuelParameter.DuelType.FriendPVP:
                case DuelParameter.DuelType.RankingPVP:
                case DuelParameter.DuelType.RankingPVE:
                    contentsType = "PVP";
                    break;
                case DuelParameter.DuelType.OriginalStory:
                    contentsType = "Event";
                    break;
                case DuelParameter.DuelType.SpecialMission:
                    contentsType = "SpecialMission";
                    break;
                case DuelParameter.DuelType.CampaignStage:
                    contentsType = "Story";
                    break;
                default:
                    contentsType = "Common";
                    break;

            }

            // Example: my own side in a FriendPVP duel gives "My" plus "PVP", so modeType is
            // MyPVP.
            var modeType = playerType + contentsType;

            var playerLevel = this.GetPlayerLevel();
            var allOutTable = Data.BattlelineAttackOptionData.GetModeTable(playerLevel);

            Dictionary<string, string> targetTable = allOutTable[modeType];

            // Each key is a feature name plus this postfix; for example, LeaderPopup with a dead
            // leader gives the key LeaderPopupFinal.
            var postfix = leaderDead ? "Final" : "Common";

            // The three features below are disabled when their cell is inactive, while
            // LastCharacterPanel works the other way and is enabled only when its cell is active.
            if (!this.IsActive("LeaderPopup", postfix, targetTable))
            {
                this.SetOption(BattlelineAttackType.DisableLeaderPopup, true);
            }

            if (!this.IsActive("GroupPanel", postfix, targetTable))
            {
                this.SetOption(BattlelineAttackType.DisableGroupPanel, true);
            }
            if (!this.IsActive("CharacterPanel", postfix, targetTable))
            {
                this.SetOption(BattlelineAttackType.DisableCharacterPanel, true);
            }
            if (this.IsActive("LastCharacterPanel", postfix, targetTable))
            {
                this.SetOption(BattlelineAttackType.UseLastCharacterPanel, true);
            }
        }

        private bool IsActive(string name, string postfix, Dictionary<string, string> table)
        {
            // ToUpper makes the check case-insensitive, so "o" and "O" both count as active and
            // any other value is inactive.
            if (table.TryGetValue(name + postfix, out string val))
                return val.ToUpper() == "O";

            // A missing key is logged and counts as inactive, so the three disable flags get set
            // and the last-character panel stays off.
            UnityEngine.Debug.LogError(name + postfix + " 테이블에 없습니다.");
            return false;
        }
    }
}
