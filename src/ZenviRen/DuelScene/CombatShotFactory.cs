/*
 * Maps each Shot-marked method to the construction of one CombatShotBase. Each method takes no
 * arguments, passes the current Data, Attacker and Defender to a concrete shot's constructor, and
 * returns the new object without storing it. The methods are private, and none of them is called
 * inside this class itself. Several method names produce the same shot class, so it is the method
 * name, not the constructed type, that tells two entries apart.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using UnityEngine.Serialization;

namespace ZenviRen.DuelScene
{    
    /// <summary>
    /// Each call builds a fresh object, so two calls to the same method yield two separate shots.
    /// The class declares no fields, so it keeps no state beyond what it inherits.
    /// </summary>
    public class CombatShotFactory : CombatShotFactoryBase
    {
        /// <summary>
        /// Default builds a melee shot, and RangeDefault and SkillDefault build the range and skill
        /// variants. All three take the same three arguments, in the same order, as the
        /// character-specific shots below.
        /// </summary>
        [Shot] private CombatShotBase Default() => new DefaultMeleeCombat(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase RangeDefault() => new DefaultRangeCombat(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SkillDefault() => new DefaultSkillCombatLeader(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ThorCombatCharacter() => new ThorCombatCharacterShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase AbombCombatLeader() => new AbombCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ThorCombatLeader() => new ThorCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase BaronMordoCombatLeader() => new BaronMordoCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ElectroCombatLeader() => new ElectroCombatLeaderShot(this.Data, Attacker, Defender);
        /// <summary>
        /// SlashCombatLeader and SlashCombatCharacter both construct SlashCombatShot, so the leader
        /// and character cases get the same shot type. The Claw and Carnage pairs below follow the
        /// same pattern.
        /// </summary>
        [Shot] private CombatShotBase SlashCombatLeader() => new SlashCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SlashCombatCharacter() => new SlashCombatShot(this.Data, Attacker, Defender);
        /// <summary>
        /// GwenPoolCombatLeader, AgamottoCombatLeader and AncientOneCombatLeader all return
        /// SkillProjectileCombatLeaderShot, so changing that class changes all three entries.
        /// </summary>
        [Shot] private CombatShotBase GwenPoolCombatLeader() => new SkillProjectileCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ClawCombatCharacter() => new ClawCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ClawCombatLeader() => new ClawCombatShot(this.Data, Attacker, Defender);
        /// <summary>
        /// Unlike the other shots, this one also receives the local player's number. It is read
        /// from BattlefieldModule.MyPlayerNo each time the method runs, not when the factory is
        /// created.
        /// </summary>
        [Shot] private CombatShotBase DoctorOctopusCombat() {
            PlayerNo myPlayer = BattlefieldModule.MyPlayerNo;
            return new DoctorOctopusCombatShot(this.Data, Attacker, Defender, myPlayer);
        }

        /// <summary>
        /// FirearmCombatLeader and RangeCombatLeader both build RangeCombatLeaderShot, while
        /// RangeAtPivotCombatLeader uses the separate RangeCombatAtPivotShot.
        /// </summary>
        [Shot] private CombatShotBase FirearmCombatLeader() => new RangeCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase AgamottoCombatLeader() => new SkillProjectileCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase RangeAtPivotCombatLeader() => new RangeCombatAtPivotShot(this.Data, Attacker, Defender);
        /// <summary>
        /// The method and the constructed type share the name WarMachineCombatLeader. After new,
        /// the name is looked up as a type, so this builds the class instead of recursing into the
        /// method. MsGalleniaCombat below works the same way.
        /// </summary>
        [Shot] private CombatShotBase WarMachineCombatLeader() => new WarMachineCombatLeader(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase RangeCombatLeader() => new RangeCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase MsGalleniaCombat() => new MsGalleniaCombat(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase HulkCombat() => new HulkCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase CarnageCombatCharacter() => new CarnageCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase CarnageCombatLeader() => new CarnageCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase YellowJacketCombatLeader() => new YellowJacketCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase EricBrooksCombatLeader() => new EricBrooksCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase AncientOneCombatLeader() => new SkillProjectileCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase CaptainAmericaCombatLeader() => new CaptainAmericaCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SwingCombat() => new SwingCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SpearCombat() => new SpearCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ShouLaoCombatLeader() => new ShouLaoCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase WhiplashCombat() => new WhiplashCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SmashCombat() => new SmashCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase CaptainGalleniaCombat() => new CaptainGalleniaCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase CaptainGalleniaCombatLeader() => new CaptainGalleniaCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase CorvusCombatLeader() => new CorvusCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase BlackMambaCombatLeader() => new BlackMambaCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase DestroyerCombat() => new DestroyerCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase EbonyMawCombatLeader() => new EbonyMawCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SpotCombatCharacter() => new SpotCombatCharacterShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SpotCombatLeader() => new SpotCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ThunderBallCombat() => new ThunderBallCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SpiderWebCombatLeader() => new SpiderWebCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SpiderWomanCombatLeader() => new SpiderWomanCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase QuakeCombatLeader() => new QuakeCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ThrowMultipleKnifeCombatLeader() => new ThrowMultipleKnifeCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase MultipleProjectileCombatLeader() => new MultipleProjectileCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase BlackBoltCombatLeader() => new BlackBoltCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase WaspCombatLeader() => new WaspCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ThanosCombatLeader() => new ThanosCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase ShockerCombatLeader() => new ShockerCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase NovaCombatLeader() => new NovaCombatLeaderShot(this.Data, Attacker, Defender);
        /// <summary>
        /// HelaCombatLeader builds HelaSkillCombatLeader, whose name lacks the Shot suffix that
        /// most constructed types here carry.
        /// </summary>
        [Shot] private CombatShotBase HelaCombatLeader() => new HelaSkillCombatLeader(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase NightmareCombatLeader() => new NightmareCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SurturCombat() => new SurturCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase VenomCombat() => new VenomCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase VenomTentacleCombatLeader() => new VenomTentacleCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase DeathlokCombatLeader() => new DeathlokCombatLeaderShot(this.Data, Attacker, Defender);

        /// <summary>
        /// UltronCombatLeader builds UltronCombatShot, and SandManCombat below builds
        /// SandManCombatLeaderShot. The Leader part of a method name therefore does not always
        /// match the constructed class.
        /// </summary>
        [Shot] private CombatShotBase UltronCombatLeader() => new UltronCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase LaserCombat() => new LaserCombatShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase SandManCombat() => new SandManCombatLeaderShot(this.Data, Attacker, Defender);
        [Shot] private CombatShotBase KillMongerCombat() => new KillMongerCombatShot(this.Data, Attacker, Defender);
        /// <summary>
        /// BlackPantherClawCombatShot is a different type from the ClawCombatShot that both Claw
        /// methods above return.
        /// </summary>
        [Shot] private CombatShotBase BlackPantherClawCombat() => new BlackPantherClawCombatShot(this.Data, Attacker, Defender);
    }
}
