using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// Each text is a ','-separated list of card names (CardDetailData's Relation fields); null or empty gives an
        /// empty list.
        /// </summary>
        public RelationData(string allies, string foes, string actions, string characters)
        {
            Allies = Split(allies);
            Foes = Split(foes);
            Actions = Split(actions);
            Characters = Split(characters);
        }

        private static List<string> Split(string names)
        {
            return (names ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }
    }
}
