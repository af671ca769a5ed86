/*
 * Holds relative prefab paths as static readonly strings, which are assigned once in the static
 * constructor before first use.
 */
namespace ZenviRen.UI
{
    public class UIPrefabPath
    {
        public static readonly string CARD_Compact_RT;

        public static readonly string CARD_Hand_RT;

        public static readonly string RewardButton;

        public static readonly string RewardIcon;

        public static readonly string RewardSlot_V2;

        public static readonly string RewardSlotButton;

        /// <summary>
        /// Each field is set exactly once here, so the order of these assignments does not matter.
        /// </summary>
        static UIPrefabPath()
        {
            CARD_Compact_RT = "Prefabs/UI/Card/CARD_Compact_RT";
            RewardIcon = "Prefabs/UI/RewardIcon";
            RewardSlot_V2 = "Prefabs/UI/RewardSlot_V2";
            RewardSlotButton = "Prefabs/UI/RewardSlotButton";
            CARD_Hand_RT = "Prefabs/UI/Card/CARD_Hand_RT";
            RewardButton = "Prefabs/UI/RewardButton";
        }
    }
}
