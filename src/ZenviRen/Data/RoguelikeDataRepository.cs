/*
 * Caches the roguelike stage and power-up tables loaded from bundle resources and serves lookups
 * from them. Each Load method does nothing once its table is set unless force is true. The getters
 * index the tables directly, so the matching Load must have run first.
 */
namespace ZenviRen.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using ZenviRen.Roguelike;
    using IxmeZa;
    using Newtonsoft.Json;

    public class RoguelikeDataRepository
    {
        Dictionary<int, RoguelikeStageData> stageDataTable;
        Dictionary<string, PowerUpData> powerUpDataTable;

        public void LoadStageData(bool force = false)
        {
            if (stageDataTable != null && !force)
            {
                return;
            }

            this.stageDataTable = BundleResources.LoadEncodedJson<Dictionary<int, RoguelikeStageData>>("Data/RoguelikeStageData", new JsonConverter[] { new StageDataConverter() });
        }

        public void LoadPowerUpData(bool force = false)
        {
            if (this.powerUpDataTable != null && !force)
            {
                return;
            }

            this.powerUpDataTable = BundleResources.LoadEncodedJson<Dictionary<string, PowerUpData>>("Data/RoguelikePowerUpData");
        }

        public RoguelikeStageData GetStageData(int stageID)
        {
            // The indexer throws KeyNotFoundException for an unknown ID instead of returning null.
            return this.stageDataTable[stageID];
        }

        public List<RoguelikeStageData> GetStageDataList(RoguelikeEventType eventType)
        {
            int idHead;
            switch (eventType)
            {
                case RoguelikeEventType.DuelNormal:
                    idHead = 500; break;
                case RoguelikeEventType.DuelMinorBoss:
                    idHead = 501; break;
                case RoguelikeEventType.DuelMainBoss:
                    idHead = 502; break;
                default:
                    throw new System.InvalidOperationException($"{eventType}은 duel 타입이 아닙니다.");
            }

            // Stages are grouped by ID divided by 1000. For DuelMinorBoss the head is 501, so
            // 501003 matches because 501003 / 1000 = 501, while 500999 does not.
            return this.stageDataTable.Where(row => row.Key / 1000 == idHead).Select(row => row.Value).ToList();
        }

        public PowerUpData GetPowerUpData(string powerUpID)
        {
            return this.powerUpDataTable[powerUpID];
        }

        public List<PowerUpData> GetAllPowerUpDataList()
        {
            return this.powerUpDataTable.Select(row => row.Value).ToList();
        }
    }
}
