/*
 * Holds one combat presentation entry as read by Newtonsoft.Json. The JsonConstructor binds JSON
 * fields to the constructor parameters of the same names. The attributes on the properties carry
 * the headers, labels and visibility conditions for showing the entry for editing, and through the
 * Visible attributes the CombatPresentationType value decides which of the melee, ranged and
 * projectile blocks apply.
 */
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZenviRen.Data
{
    public class CombatPresentationData
    {
        //실행될 함수 이름 : ToJson 실행 시 사용됨
        [LineHeader("사용할 함수 이름")]
        public string FunctionName { get; private set; }

        //연출 사용 시 연출명과 실행 함수 명이 다를 수 있으니 사용하는 함수명 적기!
        [LineHeader("피격")]
        [CustomLabel("기본값 사용")]
        [ToggleGroupBegin(ToggleActive.WhenFalse)]
        public bool UseDefaultHitData { get; private set; }
        /// <summary>
        /// ToggleGroupBegin on UseDefaultHitData, with ToggleActive.WhenFalse, and ToggleGroupEnd
        /// here enclose HitData, tying it to the case where the default hit data is not used.
        /// </summary>
        [ToggleGroupEnd]
        public CharacterHitData HitData { get; private set; }

        [LineHeader("공격 타입")]
        [CustomLabel("Type")]
        public CombatPresentationType CombatPresentationType { get; private set; }

        /// <summary>
        /// Each attack block lists None as well as its own type, so all three blocks are marked
        /// visible when the type is None.
        /// </summary>
        [LineHeader("근접 공격 데이터")]
        [Visible("CombatPresentationType.Melee")]
        [Visible("CombatPresentationType.None")]
        public MeleeAttack MeleeAttackData { get; private set; }

        [LineHeader("원거리 공격 데이터")]
        [Visible("CombatPresentationType.Range")]
        [Visible("CombatPresentationType.None")]
        public RangeAttack RangeAttackData { get; private set; }

        [LineHeader("투사체 데이터")]
        [Visible("CombatPresentationType.Range")]
        [Visible("CombatPresentationType.None")]
        public ProjectileData ProjectileData { get; private set; }

        [LineHeader("연출 지속시간")]
        public float Duration { get; private set; }

        [LineHeader("타이밍")]
        [CollectionLimit(10)]
        public Dictionary<string, float> Timing { get; private set; }

        [LineHeader("이징")]
        public Dictionary<string, Ease> Easing { get; private set; }

        [LineHeader("프리팹")]
        [ResourcePath(typeof(UnityEngine.GameObject), ".prefab")]
        [DataDescription("BundleResources폴더 밑에 있는 Prefab 리소스만 설정해주세요.", "#aaaaaa66")]
        public Dictionary<string, TriggerPrefab> Prefab { get; private set; }

        // The prefab played when the data names no keyed one (e.g. a debuff).
        [JsonProperty]
        public TriggerPrefab DefaultPrefab { get; private set; }

        /// <summary>
        /// Unlike the other properties, this description map has a public setter, so it stays
        /// writable after construction.
        /// </summary>
        [DebugModeProperty]
        public Dictionary<string, string> Discription { get; set; }

        /// <summary>
        /// Newtonsoft matches these parameters to JSON keys by name, ignoring case. DefaultPrefab
        /// is not a parameter, so Newtonsoft sets it after construction through its JsonProperty
        /// attribute, while the other private setters are reached only here.
        /// </summary>
        [JsonConstructor]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CombatPresentationData(string functionName, bool useDefaultHitData, CombatPresentationType combatPresentationType, MeleeAttack meleeAttackData, RangeAttack rangeAttackData, ProjectileData projectileData, CharacterHitData hitData,
            float duration, Dictionary<string, float> timing, Dictionary<string, Ease> easing, Dictionary<string, TriggerPrefab> prefab, Dictionary<string, string> discription)
        {
            FunctionName = functionName;
            UseDefaultHitData = useDefaultHitData;
            CombatPresentationType = combatPresentationType;
            MeleeAttackData = meleeAttackData;
            RangeAttackData = rangeAttackData;
            ProjectileData = projectileData;
            Easing = easing;
            Duration = duration;
            Timing = timing;
            Discription = discription;
            Prefab = prefab;
            HitData = hitData;
        }
    }
}
