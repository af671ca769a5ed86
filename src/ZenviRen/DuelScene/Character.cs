/*
 * Drives one card character on the duel board: it builds its gauge and text popup, plays its
 * appear, damage, danger and disappear effects, and forwards HP and attack values to the gauge.
 * Initialize must run first, because most members use the gauge, figure and gradient it sets up.
 * Tweens are handed to Holder, and the game object destroys itself at the end of
 * PlayDisappearance. Spawned helper objects are tracked in two lists and released together by
 * DespawnAndDestroyObjects. A flag keeps at most one pair of danger particles alive at a time.
 */
using System;
using System.Collections.Generic;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene
{
    public partial class Character : MonoBehaviour
    {
        public enum GradientType { None, Enemy, Attackable, Unreachable, Exhausted, InMoveable, Matching }

        [SerializeField] private CharacterGradient gradient;
        [SerializeField] private CharacterFigure figure;
        [SerializeField] private RectTransform billboardTransform;
        [SerializeField] private CharacterTextPopup textPopup;
        [SerializeField] private Transform characterGaugePivot;
        [SerializeField] private Canvas canvas;
        /// <summary>
        /// Spawned from the pool by InitializeGaugue; it is null until Initialize runs.
        /// </summary>
        private CharacterGaugeV4 gauge;
        private CardDesc card;
        private bool isAppear;
        private bool useMaskForCampaign;
        private bool dangeEffectActivate;
        private GameObject dangerParticle;
        private GameObject dangerParticleFront;
        /// <summary>
        /// Objects registered through AddDestroyObject; DespawnAndDestroyObjects empties this list
        /// with Destroy.
        /// </summary>
        private readonly System.Collections.Generic.List<GameObject> ToDestroyObjects = new System.Collections.Generic.List<GameObject>();
        /// <summary>
        /// Objects registered through AddDespawnObject; DespawnAndDestroyObjects hands them back to
        /// EffectPrefabPool instead of destroying them.
        /// </summary>
        private readonly System.Collections.Generic.List<GameObject> ToDespawnObjects = new System.Collections.Generic.List<GameObject>();

        public CharacterGradient Gradient { get { return gradient; } }
        public CharacterFigure Figure { get { return figure; } }
        public RectTransform BillboardTransform { get { return billboardTransform; } }
        public Slot Slot { get; set; }
        public bool IsSelected { get { return Figure.SelectedGlowActive; } }
        public Transform CharacterCenterTransform { get { return Figure.Transform; } }
        public Transform FigureTransform { get { return Figure.Transform; } }
        public Transform FigureImageTransform { get { return Figure.Image.transform; } }
        public Transform GaugeTransform { get { return gauge.transform; } }
        
        public Vector3 UICenterPosition
        {
            get
            {
                // Falls back to the world origin when no gauge exists yet, for example before
                // Initialize.
                return gauge != null ? gauge.CenterTransform.position : Vector3.zero;
            }
        }

        public CardDesc Card
        {
            get { return card; }
            private set { card = value; }
        }


        public bool IsAppear
        {
            get { return isAppear; }
            private set { isAppear = value; }
        }

        public RecruitOption Option { get; set; }

        [UnityHandler]
        void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        [UnityHandler]
        void OnDestroy()
        {
            Figure.Clear();
            GameSystem.UnregisterObject(this);
        }

        /// <summary>
        /// Figure is initialized before Gradient, because Gradient.Initialize takes the figure's
        /// image.
        /// </summary>
        public void Initialize(CardDesc card, bool useMask, bool disableUI = false)
        {
            Card = card;
            Figure.Initialize(card.Name);
            Gradient.Initialize(Figure.Image);
            textPopup.Initialize();
            InitializeGaugue(disableUI);

            // The canvas renders through the camera found by the name "GameCamera".
            canvas.worldCamera = GameObjectEx.Find<Camera>("GameCamera");
            
            useMaskForCampaign = useMask;
        }

        /// <summary>
        /// The gauge is always spawned, even with disableUI, so the HP and attack getters still
        /// have a gauge to read; disableUI only deactivates its object.
        /// </summary>
        void InitializeGaugue(bool disableUI)
        {
            GameObject gaugePrefab;
            gaugePrefab = EffectPrefabPool.Spawn("Prefabs/UI/CharacterGauge_v4", characterGaugePivot);
            gauge = gaugePrefab.GetComponent<CharacterGaugeV4>();
            gauge.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            gauge.transform.localRotation = Quaternion.identity;
            // Shrinks the pooled gauge to one hundredth of its size on every axis.
            gauge.transform.localScale = new Vector3(0.01f,0.01f,0.01f);
            if (disableUI)
            {
                gauge.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The sequence holds the optional material sweep and then OnCompleteAppear, so IsAppear
        /// turns true only after the sweep ends. When no material is set, the sequence holds only
        /// the callback.
        /// </summary>
        public void PlayAppearance(CharacterAppear appearData, bool playSound = true)
        {
            var duration = appearData.Duration;
            var delay = appearData.Delay;
            var ease = appearData.SweepEase;
            var appearSequence = DOTween.Sequence();

            // 看见的时候
            Figure.Image.SetActive(true);

            if (appearData.HasEffect())
            {
                // Keeps only the text before the first dot, so a name with an extension is played
                // without it.
                var effect = appearData.Effect.Split('.')[0];
                EffectTool.PlayOnce(effect, transform.position, Quaternion.identity);
            }

            // 播放材质
            if (appearData.HasMaterial())
            {
                var appearMaterialTween = PlayAppearMaterial(appearData.Material, duration);
                appearMaterialTween.SetEase(ease);
                appearMaterialTween.SetDelay(delay);
                appearSequence.Append(appearMaterialTween);
            }

            if (useMaskForCampaign)
            {
                // The mask is applied at half the appear delay, for example after 0.2 seconds when
                // the delay is 0.4.
                Holder.Add(DOVirtualEx.DelayedCallFix(delay/2f, () => { Figure.ApplyMask();}, false));
            }

            appearSequence.AppendCallbackFix(OnCompleteAppear);
            Holder.Add(appearSequence);

            if (playSound)
            {
                PlaySoundByLaneAndForget("Bf_Stage_Appear");
            }
        }

        public void AppearImmediately()
        {
            Figure.Image.SetActive(true);
            OnCompleteAppear();
        }

        /// <summary>
        /// Assigns a new copy of the loaded material, so animating "_Slide" from 0 to 1.1 leaves
        /// the loaded material unchanged. On completion the image goes back to the figure's default
        /// material.
        /// </summary>
        Tween PlayAppearMaterial(string materialName, float duration)
        {
            var material = BundleResources.Load<Material>(materialName);
            Figure.Image.material = new Material(material);    
            
            var materialTween = Figure.CreateMaterialPropertyTween(0f, 1.1f, duration,"_Slide");
            return materialTween.OnComplete(() =>
            {
                Figure.Image.material = Figure.DefaultImageMaterial;
            });
        }

        public void OnCompleteAppear()
        {
            IsAppear = true;

            // Characters in an opponent back state get the Enemy gradient once they have appeared.
            if (Slot.IsBackState(Slot.BackState.Oppo_Match) || Slot.IsBackState(Slot.BackState.Oppo_Single))
            {
                Gradient.TurnOn(Character.GradientType.Enemy);
            }

            // The idle animation is skipped on below-normal graphics quality.
            if (GraphicsConfig.BelowNormalQuality == false)
            {
                Figure.StartIdleAnimation();
            }
        }

        /// <summary>
        /// Teardown runs right away: the image is hidden, tracked objects and the gauge are
        /// released, and danger particles fade over 2.1 seconds. Only the Destroy of the game
        /// object waits in the sequence, delayed by Figure.PlayDestroy when the presentation plays.
        /// </summary>
        public void PlayDisappearance(bool playPresentation = true)
        {
            Figure.Image.SetActive(false);
            DespawnAndDestroyObjects();
            DespawnGauge();
            StopDangerEffect(2.1f);

            var disappearSequence = DOTween.Sequence();
            disappearSequence.AppendCallbackFix(()=> { Destroy(this.gameObject); });
            if (playPresentation)
            {
                var delay = Figure.PlayDestroy();
                disappearSequence.SetDelay(delay);
                PlaySoundByLaneAndForget("Bf_Combat_Destroy");
            }
            Holder.Add(disappearSequence);
        }

        /// <summary>
        /// Returns silently when no SoundModule is registered or no slot is set. The lane is the
        /// slot column cast to MusicLane, so column 2 plays on lane value 2.
        /// </summary>
        private void PlaySoundByLaneAndForget(string soundName)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null)
            {
                return;
            }

            if (Slot == null)
            {
                return;
            }
            var lane = (MusicLane) Slot.Column;
            soundModule.PlaySoundByLaneAndForget(soundName, lane, 0);
        }

        /// <summary>
        /// Both lists are drained from the end, and each ends up empty, so a second call does
        /// nothing.
        /// </summary>
        public void DespawnAndDestroyObjects()
        {
            while (ToDestroyObjects.Count > 0)
            {
                Destroy(ToDestroyObjects.RemoveLast());
            }

            while (ToDespawnObjects.Count > 0)
            {
                EffectPrefabPool.Despawn(ToDespawnObjects.RemoveLast());
            }
        }

        void DespawnGauge()
        {
            if (gauge != null)
            {
                // The gauge is made active before it goes back to the pool, so one hidden by
                // disableUI is not returned inactive.
                this.gauge.gameObject.SetActive(true);
                EffectPrefabPool.Despawn(gauge.gameObject);
                this.gauge.ClearValues();
            }
        }


        public void ShowSynergyBonus(int powerBonus, int lifeBonus)
        {
            this.textPopup.ShowSynergyBonus(powerBonus, lifeBonus);
        }

        /// <summary>
        /// Uses a fixed shake of 0.4 seconds, strength 0.1 and vibrato 60. It also plays the
        /// reflect effect on the figure image and dispatches a battle log entry.
        /// </summary>
        public Tween PlayDamageShake_Armadillo()
        {
            DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_Armadillo_ReflectStart", FigureImageTransform, null, null);
            string battleLog = BattleLogFactory.Trigger("ArmadilloAntonioRodriguez", new List<TargetInfo>());
            new ShowBattleLog(battleLog).Dispatch();
            return Figure.RequestShake(0.4f, 0.1f, 60);
        }

        Tween PlayDamageShake(CharacterHitData hitData)
        {
            return Figure.RequestShake(hitData.Duration, hitData.ShakeStrength, hitData.ShakeVibrato);
        }

        /// <summary>
        /// While the Exhausted gradient is current, the blink is skipped and the shake tween is
        /// returned unchanged.
        /// </summary>
        Tween PlayDamageColorBlink(Tween formerTween, CharacterHitData hitData)
        {
            if (Gradient.IsCurrent(Character.GradientType.Exhausted))
            {
                return formerTween;
            }
            return Figure.CreateDamagedColorBlink(formerTween, hitData.Duration);
        }

        void PlayDamagePopup(int damage)
        {
            // Concatenation with an empty string turns the number into text, so 12 shows as "12".
            textPopup.PopupText("" + damage);
        }

        public void PlayDamaged(CharacterHitData hitData, int damage)
        {
            // A zero damage value shows no popup, but the shake and blink still play.
            if (damage != 0)
            {
                PlayDamagePopup(damage);
            }

            Tween damageShake = PlayDamageShake(hitData);

            // The blink is built on top of the shake tween, and only the result is added to
            // Holder.
            Holder.Add(PlayDamageColorBlink(damageShake, hitData));
        }

        /// <summary>
        /// The flag prevents duplicates: while the effect is active, further calls spawn nothing,
        /// even with a different isMine. True picks the blue variants.
        /// </summary>
        public void SetDangerEffect(bool isMine)
        {
            if (dangeEffectActivate == false)
            {
                var backEffectName = isMine ? "Prefabs/FX/Fx_Duel_Concentration_Simple_blue" : "Prefabs/FX/Fx_Duel_Concentration_Simple";
                var frontEffectName = isMine ? "Prefabs/FX/Fx_Duel_Concentration_Simple_blue_Front" : "Prefabs/FX/Fx_Duel_Concentration_Simple_Front";
                
                dangerParticle = EffectPrefabPool.Spawn(backEffectName, billboardTransform);
                dangerParticleFront = EffectPrefabPool.Spawn(frontEffectName, billboardTransform);
                
                // The back particle becomes the first child of the billboard. The front particle
                // goes right after the child named "Figure", so in canvas order it draws over the
                // figure.
                dangerParticle.transform.SetAsFirstSibling();
                dangerParticleFront.transform.SetSiblingIndex(billboardTransform.FindChildByName("Figure").GetSiblingIndex() + 1);

                AppearDangeEffect(dangerParticle);
                AppearDangeEffect(dangerParticleFront);

                dangeEffectActivate = true;
            }
        }

        /// <summary>
        /// Does nothing unless SetDangerEffect has run. Clearing the flag lets a later
        /// SetDangerEffect spawn a fresh pair. A null fadeDuration is passed on to
        /// ParticleManager.Destroy as is.
        /// </summary>
        public void StopDangerEffect(float? fadeDuration = null)
        {
            if (dangeEffectActivate == true)
            {
                StopDangerEffect(dangerParticle, fadeDuration);
                StopDangerEffect(dangerParticleFront, fadeDuration);
                dangeEffectActivate = false;
            }
        }

        private void AppearDangeEffect(GameObject go)
        {
            // Objects without a ParticleManager are spawned but get no appearance animation.
            ParticleManager particle = go.GetComponent<ParticleManager>();
            if (particle != null)
            {
                particle.PlayAppearence();
            }
        }

        private void StopDangerEffect(GameObject go, float? fadeDuration)
        {
            ParticleManager particle = go.GetComponent<ParticleManager>();
            if (particle != null)
            {
                particle.Destroy(fadeDuration);
            }
        }

        public void TurnOnSelectedGlow()
        {
            Figure.TurnOnSelectedGlow();
        }

        public void TurnOffSelectedGlow()
        {
            Figure.TurnOffSelectedGlow();
        }


        #region Override Functions

        

        public void SetCardDesc(CardDesc cardDesc)
        {
            this.Card = cardDesc;
        }

        /// <summary>
        /// Gauge: UI Handler
        /// </summary>
        public void SetHP(int hp)
        {
            this.gauge.SetHP(hp);
            // Every call plays the count sound group, including repeated values.
            SoundModule.PlaySoundGroup("Bf_Combat_CharCount");
        }

        public void SetHPMax(int hp)
        {
            this.gauge.SetHPMax(hp);
        }

        public int GetHp()
        {
            return this.gauge.GetHP();
        }

        public void SetATK(int atk)
        {
            this.gauge.SetAttack(atk);
        }

        public int GetAtk()
        {
            return this.gauge.GetAttack();
        }

        /// <summary>
        /// Jump Animation
        /// </summary>
        public void BounceUp(float duration, float distance, Ease ease)
        {
            Tweener bounceSequence;

            // The move is relative to the current Y, so at y = 1 with distance 0.5 the tween ends
            // at y = 1.5.
            bounceSequence = transform.DOMoveY(distance, duration).SetRelative();

            bounceSequence.SetEase(ease);
            Holder.Add(bounceSequence);
        }

        public void DisableCombatInfo()
        {
            this.gauge.DisableCombatInfo();
        }

        public void SetCombatInfo(CombatSimulationInfo info, bool isBattleLineAttack, int battleLineAttackDamage)
        {
            // Unpacks the simulation result into the gauge's combat preview, along with the
            // battle-line attack flag and its damage.
            this.gauge.SetCombatInfo(
                info.IsAttackerDead,
                info.AttackerDamage,
                info.IsDefenderDead,
                info.DefenderDamage,
                isBattleLineAttack,
                battleLineAttackDamage);
        }

        public void AddDespawnObject(GameObject obj)
        {
            ToDespawnObjects.Add(obj);
        }

        public void AddDestroyObject(GameObject obj)
        {
            ToDestroyObjects.Add(obj);
        }
        #endregion
    }
}
