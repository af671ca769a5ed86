/*
 * Plain result records for one combat step, filled once through their constructors and only read
 * afterwards. CombatCharacterResult and CombatLeaderResult each describe one side of a fight.
 * CombatPerSlotCharacterResult pairs an attacking and a defending character, while
 * CombatPerSlotLeaderResult pairs an attacking character with the result against a leader. Each
 * per-slot record also keeps the executions that the combat produced. CombatSimulationInfo carries
 * a damage figure and a dead flag for each of the two sides.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using EvtaRel.Duel.Execution;


namespace EvtaRel.Duel
{
    public class CombatCharacterResult
    {
        /// <summary>  カードのdata/cards.json上でのID  </summary>
        public readonly int CardID;
        
        /// <summary>
        ///     カード名。表示用情報
        /// </summary>
        public readonly string CardName ;
        
        /// <summary> 配置スロット </summary>
        public readonly SlotEnum SlotEnum;


        /// <summary>  ダメージ数値  </summary>
        public readonly int Damage;
        /// <summary>  未使用項目: 将来そんなこともあるかもしれないんで、 0 初期化して無視しておくこと </summary>
        public readonly int Hp;
        /// <summary>
        /// All values are stored exactly as given; nothing is validated or computed here.
        /// </summary>
        public CombatCharacterResult(int cardID, string cardName, SlotEnum slotEnum, int damage, int hp) { CardID = cardID; CardName = cardName; SlotEnum = slotEnum; Damage = damage; Hp = hp; }

    }
    
    /// <summary>
    /// Damage figure and dead flag for the attacker and for the defender, stored as passed in.
    /// </summary>
    public class CombatSimulationInfo
    {
        public readonly int AttackerDamage;
        public readonly bool IsAttackerDead;
        
        public readonly int DefenderDamage;
        public readonly bool IsDefenderDead;
        public CombatSimulationInfo(int attackerDamage, bool isAttackerDead, int defenderDamage, bool isDefenderDead) { AttackerDamage = attackerDamage; IsAttackerDead = isAttackerDead; DefenderDamage = defenderDamage; IsDefenderDead = isDefenderDead; }
    }
    /// <summary>
    /// Damage figure and the leader's remaining HP, stored as passed in.
    /// </summary>
    public class CombatLeaderResult
    {
        public readonly int Damage;
        public readonly int HpRemains;
        public CombatLeaderResult(int damage, int hpRemains) { Damage = damage; HpRemains = hpRemains; }
    }

    /// <summary> 戦闘1回分の結果情報 </summary>
    /// <remarks>
    ///      このクラスは人間が読みます。
    ///      人間が読むことを目的にするので、複雑な情報は、クラスや case 詳細に分けて記録しています。
    ///      code reading を阻害するので Equality Operator は省略
    /// </remarks>
    public class CombatPerSlotCharacterResult
    {
        public readonly PlayerNo AttackerPlayerNo;
        public readonly PlayerNo DefenderPlayerNo;
        
        /// <summary> human-readable: 戦闘フェイズでの攻撃側情報</summary>
        public readonly CombatCharacterResult Attacker;

        /// <summary> human-readable: 戦闘フェイズでの防御側情報</summary>
        public readonly CombatCharacterResult Defender;

        /// <summary> machine-readable: 戦闘フェイズでの処理内容 </summary>
        public readonly List<IExecution> SlotExecutions;


        /// <summary>
        /// Newtonsoft.Json matches constructor parameters to members by name, ignoring case, which
        /// lets it fill the readonly fields when deserializing; parameter order need not follow
        /// field order.
        /// </summary>
        [JsonConstructor]
        public CombatPerSlotCharacterResult(List<IExecution> slotExecutions, PlayerNo attackerPlayerNo, PlayerNo defenderPlayerNo, CombatCharacterResult attacker, CombatCharacterResult defender)
        {
            SlotExecutions = slotExecutions;
            AttackerPlayerNo = attackerPlayerNo;
            DefenderPlayerNo = defenderPlayerNo;
            Attacker = attacker;
            Defender = defender;
        }
    }

    /// <summary> 戦闘1回分の結果情報 </summary>
    /// <remarks>
    ///      このクラスは人間が読みます。
    ///      人間が読むことを目的にするので、複雑な情報は、クラスや case 詳細に分けて記録しています。
    ///      code reading を阻害するので Equality Operator は省略
    /// </remarks>
    public class CombatPerSlotLeaderResult
    {
        public readonly PlayerNo AttackerPlayerNo;
        public readonly PlayerNo DefenderPlayerNo;
        
        /// <summary> human-readable: 戦闘フェイズでの攻撃側情報</summary>
        public readonly CombatCharacterResult Attacker;

        /// <summary>
        /// Takes the place of a defending character when the attack reaches the leader.
        /// </summary>
        public readonly CombatLeaderResult LeaderResult ;

        /// <summary> machine-readable: 戦闘フェイズでの処理内容 </summary>
        public readonly List<IExecution> SlotExecutions;

        

        /// <summary>
        /// Same name matching as the character result: a parameter whose name no longer matches its
        /// field would come back as its default value after deserialization.
        /// </summary>
        [JsonConstructor]
        public CombatPerSlotLeaderResult(PlayerNo attackerPlayerNo, PlayerNo defenderPlayerNo, CombatCharacterResult attacker, CombatLeaderResult leaderResult, List<IExecution> slotExecutions)
        {
            AttackerPlayerNo = attackerPlayerNo;
            DefenderPlayerNo = defenderPlayerNo;
            Attacker = attacker;
            LeaderResult = leaderResult;
            SlotExecutions = slotExecutions;
        }
    }
}
