using System.Collections.Generic;

namespace EvtaRel.Data
{
    /// <summary>
    /// 関係情報
    /// </summary>
    public class RelationData
    {
        /// <summary>
        /// 仲間
        /// </summary>
        public readonly List<string> Allies;

        /// <summary>
        /// 敵
        /// </summary>
        public readonly List<string> Foes;

        /// <summary>
        /// アクション
        /// </summary>
        public readonly List<string> Actions;

        /// <summary>
        /// キャラクター
        /// </summary>
        public readonly List<string> Characters;
    }
}
