/*
 * Drives one battlefield tile of the duel view: it maps a grid index to logical and on-screen
 * coordinates, then shows ownership, glow, arrow, rarity, resource, loot, radar and speech-bubble
 * visuals for that tile. Most visual changes go through a single StateSelector_V3 on the slot,
 * which receives the string names of BackState, GlowState, RecommendationState and resource
 * states. The enum fields (backState, glowState, arrowState, recommendationState) hold the last
 * value sent, so repeated calls with the same value return early. Initialize must run before any
 * setter that touches the selectors, the damage text or the speech-bubble holder. The static Link
 * and Unlink helpers keep the two-way references between a slot and its Character or Notice in
 * step.
 */
using System;
using System.Runtime.CompilerServices;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.DuelScene.BattlefieldModule;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using ZenviRen.Cutscene;
using Duel = EvtaRel.Duel;
using SetResourceMessage = ZenviRen.DuelScene.BattlefieldModule.SetResourceMessage;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public partial class Slot : MonoBehaviour
    {
        /// <summary>
        /// Radar prefab paths. ShowRadar appends INVERT_NAME to each one to load the
        /// opponent-coloured variant.
        /// </summary>
        private static readonly string BORDER_RADAR_NAME = "Prefabs/FX/Fx_Duel_BorderRader";
        private static readonly string SLOT_RADAR_NAME = "Prefabs/FX/Fx_Duel_SlotRader";
        private static readonly string INVERT_NAME = "_Invert";

        #region Slot State / Property

        /// <summary>
        /// Returns the first of the three resource images that is active, checked in order 1, 2, 3.
        /// When none of them is active it still returns resourcesImage3, so callers never get null
        /// from this property.
        /// </summary>
        private Image currentResourceImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (resourcesImage1.GetActiveSelf()) return resourcesImage1;
                if (resourcesImage2.GetActiveSelf()) return resourcesImage2;
                return resourcesImage3;
            }
        }

		public PlayerNo PlayerNo { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// Derived each time from SlotEnum, so it follows the logical Row and Column set in
        /// Initialize, not the presentation ones.
        /// </summary>
        public int Index { [MethodImpl(MethodImplOptions.NoInlining)] get { return SlotEnum.GetIndex(); } }
        public SlotEnum SlotEnum { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public int Column { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public int Row { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// PresentationColumn and PresentationRow keep the raw on-screen grid position. Row and
        /// Column may be flipped for the second player.
        /// </summary>
        public int PresentationColumn { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public int PresentationRow { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public Character Character { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] set; }
        public Notice Notice { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] set; }
        public bool IsVisible { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public bool ReadyForSweep { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// Local y of the slot as captured once in Initialize. It does not change if the transform
        /// moves later.
        /// </summary>
        public float YPosition { [MethodImpl(MethodImplOptions.NoInlining)] get;[MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public Transform Back { [MethodImpl(MethodImplOptions.NoInlining)] get { return back; } }
        public int ShardCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return shardCount; } }

        // 슬롯 상태
        public enum BackState { Nautral, Unoccupied_Single, Occupied_Mine, Occupied_Oppo, Occupied_Mine_Matched, Occupied_Oppo_Matched, Oppo_Single, Oppo_Match, Resources, Broken }
        public enum GlowState { NoGlow, SelectedCharacter, MoveTarget, AttackTarget, FocusedTarget, CanNotTarget, CannotTargetWhenRecruit_My, CannotTargetWhenRecruit_Opponent }
        public enum ArrowState { NoArrow, Up, Down, Left, Right, UpLeft, UpRight, DownLeft, DownRight }
        public enum RecommendationState { NoRecommendation, RecommendMatching }

        // (레인 차, 라인 차) -> 화살표; 이웃하지 않은 칸은 화살표 없음
        private static readonly Melvezo.Dictionary<int, int, ArrowState> arrowEnumDictionary = new Melvezo.Dictionary<int, int, ArrowState>
        {
            { 0, 1, ArrowState.Up }, { 0, -1, ArrowState.Down }, { -1, 0, ArrowState.Left }, { 1, 0, ArrowState.Right },
            { -1, 1, ArrowState.UpLeft }, { 1, 1, ArrowState.UpRight }, { -1, -1, ArrowState.DownLeft }, { 1, -1, ArrowState.DownRight },
        };

        [SerializeField] private Image resourcesImage1;
        [SerializeField] private Image resourcesImage2;
        [SerializeField] private Image resourcesImage3;
        [SerializeField] private Transform back;
        [SerializeField] private Transform borderGroup;
        [SerializeField] private Image normalBorder;
        [SerializeField] private Image brokenBorder;
        [SerializeField] private int defaultSortingOrder;
        [SerializeField] private Vector3 speechBubbleHolderScale = Vector3.one;
        [SerializeField] private Vector3 speechBubbleHolderRotation;
        [SerializeField] private Vector3 speechBubbleRightPosition;
        [SerializeField] private Vector3 speechBubbleLeftPosition;

        /// <summary>
        /// The last back state applied. SetBackState compares against it to skip redundant selector
        /// calls, and SetBroken writes it directly.
        /// </summary>
        private BackState backState;
        private GlowState glowState;
        private ArrowState arrowState;
        private RecommendationState recommendationState;
        private StateSelector_V3 stateSelector;
        private StateSelector_V3 rarityStateSelector;
        private StateSelector_V3 arrowStateSelector;
        private Text damageText;
        /// <summary>
        /// True while SetBroken(…, true) is in effect. ShowRadar reads it to pick the broken or
        /// normal border sprite.
        /// </summary>
        private bool isBroken;
        /// <summary>
        /// True once SetResources has presented a shard count. Together with shardCount it
        /// suppresses re-presenting the same count, and the remove and destroy paths reset it.
        /// </summary>
        private bool isPresented;
        private int shardCount;
        private PlayableDirectorHelper resourceGlow;
        private PlayableDirectorHelper resourceGlowTimeline;
        private PlayableDirectorHelper loot;
        private GameObject speechBubbleHolder;
        private SpeechBubble speechBubble;
        /// <summary>
        /// Set when ShowSpeechBubble has scheduled a Speak that has not run yet. Further requests
        /// are dropped until Speak clears it.
        /// </summary>
        private bool isSpeakingInQueue;
        /// <summary>
        /// The DOTween sequence from the latest ShowSpeechBubble. ForceSpeakEnd kills it so an
        /// older SpeakEnd cannot close a newer bubble.
        /// </summary>
        private Sequence speakingSequence;

        #endregion

        #region Initialize

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
        {
            // Registers the slot with GameSystem as soon as the component wakes, before Initialize
            // is called.
            GameSystem.RegisterObject(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize(int index, PlayerNo myPlayerNo)
        {
            Column = index % Duel.Battlefield.Column;
            if (myPlayerNo == PlayerNo.Player1)
            {
                Row = index / Duel.Battlefield.Column;
            }
            else
            {
                Row = Duel.Battlefield.Row - 1 - index / Duel.Battlefield.Column;
            }

            PresentationColumn = index % Duel.Battlefield.Column;
            PresentationRow = index / Duel.Battlefield.Column;

            // SlotEnum is built from the logical, possibly mirrored, Row and Column, so Index and
            // lane/line queries use board coordinates.
            SlotEnum = (SlotEnum)(Row * Duel.Battlefield.Column + Column);
            IsVisible = true;

            glowState = GlowState.NoGlow;
            arrowState = ArrowState.NoArrow;

            // A slot that already holds a character keeps its current back state and owner. Only
            // an empty slot is reset to neutral.
            if (Character == null)
            {
                backState = BackState.Nautral;
                PlayerNo = PlayerNo.Neutral;
            }

            stateSelector = gameObject.GetComponent<StateSelector_V3>();
            rarityStateSelector = this.gameObject.FindChildByName("Border_Character").GetComponent<StateSelector_V3>();
            // Creates or reuses the speech-bubble holder. It must run after the serialized scale,
            // rotation and sorting fields are set, which they are by the time Initialize runs.
            InitializeHolder();

            Vector3 localPosition = transform.localPosition;
            YPosition = localPosition.y;

            damageText = this.gameObject.FindChild<Text>("DamageText");

            arrowStateSelector = gameObject.FindChildByName("ArrowGroup").GetComponent<StateSelector_V3>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetVisible(bool enable)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).SetActive(enable);
            }

            // The resource discovery timeline is reset on every toggle and only replayed when
            // showing, so a shown slot restarts the effect from the beginning.
            if (resourceGlowTimeline != null)
            {
                resourceGlowTimeline.SetActive(enable);
                resourceGlowTimeline.Reset();
                if (enable)
                    resourceGlowTimeline.Play();
            }
            // Loot is faded rather than toggled, over the battlefield appear duration, and the
            // tween is added to Holder.
            if (loot != null)
            {
                float duration = PresentationTimingConstants.BattlefieldAppearDuration;
                CanvasGroup cg = loot.GetOrAddComponent<CanvasGroup>();
                Holder.Add(cg.DOFade(enable ? 1 : 0, duration));
            }

            IsVisible = enable;
        }

        #endregion

        #region SlotBorderState

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsBackState(BackState bState)
        {
            return backState == bState;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetBackState(PlayerNo pNo, BackState bState)
        {
            if (backState == bState)
                return;

            PlayerNo = pNo;
            backState = bState;

            if (!IsVisible)
                return;

            stateSelector.Set(bState.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBroken(PlayerNo MyPlayer, bool value)
        {
            if (IsVisible == false)
                return;

            isBroken = value;
            if (value == true)
            {
                backState = BackState.Broken;
                stateSelector.Set(backState.ToString());

                SoundModule soundModule = GameSystem.FindModule<SoundModule>();
				MusicLane lane = SoundModule.CalculateLaneByPosition(transform.position);
                soundModule.PlaySoundByLaneAndForget("Bf_Combat_Slot_Destroy", lane);
            }
            else
            {
                // Repairing recomputes the back state from the current occupant. The matched
                // variant is never chosen here, because isMatched defaults to false.
                if (Character != null)
                {
                    DetermineBackState(Character.Card.Owner, Character.Card.Owner == MyPlayer);
                }
                else
                {
					DetermineBackState(PlayerNo.Neutral);
                }
            }
        }

        #endregion

        #region UI

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetResources(int count, bool isSpikeBroken)
        {
            if (isPresented == true && shardCount == count)
                return;

            shardCount = count;

            if(isSpikeBroken == false)
            {
                stateSelector.Set(BackState.Resources.ToString());
            }

            // The resource group and its text are looked up by name on every call rather than
            // cached.
            GameObject resourcesGroup = gameObject.FindChildByName("ResourcesGroup");
            Text resourcesText = resourcesGroup.FindChildByName<Text>("ResourcesText");
            resourcesText.CheckDefaultFont().text = "+" + count;

            StateSelector_V3 resourcesTextStateSelector = resourcesGroup.GetComponent<StateSelector_V3>();
            // The selector on the resources group is driven by the count itself, so it needs a
            // state named after each count used.
            resourcesTextStateSelector.Set(count.ToString());

            // The glow effect is created once and reused. Its sprite is refreshed from whichever
            // resource image is currently active.
            if (resourceGlow == null)
            {
				resourceGlow = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_SlotResource_Glow", currentResourceImage.transform, null, null, true);
            }
			resourceGlow.GetComponent<Image>().sprite = currentResourceImage.sprite;

            // Any previous discovery timeline is handed off before a new one is created, so
            // resourceGlowTimeline only ever tracks the latest effect.
            RemoveResourceGlow();

            // Created with no parent and then moved to the slot's world position, so it is not
            // affected by later child toggling in SetVisible.
            resourceGlowTimeline = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_SlotResource_Discover", (Transform)null, null, null, true);
            resourceGlowTimeline.transform.position = transform.position;
            if (GraphicsConfig.BelowNormalQuality)
            {
                //GlowTimeline는 낮은 화질에서 끔.
                resourceGlowTimeline.gameObject.SetActive(false);
            }
            isPresented = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveResourceGlow()
        {
            if (resourceGlowTimeline == null) 
                return;
            
            bool alreadyFinished = resourceGlowTimeline.IsComplete();
            bool isActive        = resourceGlowTimeline.GetActiveSelf();

            if (alreadyFinished == false && isActive == true)
            {
                resourceGlowTimeline.Play();
            }

            resourceGlowTimeline = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveResourceGlowImmediately()
        {
            if (resourceGlowTimeline == null) 
                return;
            
            bool alreadyFinished = resourceGlowTimeline.IsComplete();
            bool isActive        = resourceGlowTimeline.GetActiveSelf();

            if (alreadyFinished == false && isActive == true)
            {
                DirectorTool.Destroy(resourceGlowTimeline.gameObject);
            }

            resourceGlowTimeline = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConsumeResources(bool isSpikeBroken)
        {
            RemoveResources(isSpikeBroken);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveResources(bool isSpikeBroken)
        {
            if (isSpikeBroken == false)
            {
                if (Character == null)
                {
                    stateSelector.Set(BackState.Nautral.ToString());
                }
            }
            RemoveResourceGlow();
            isPresented = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DestroyResources(bool isSpikeBroken)
        {
            if (Character == null)
            {
                if (isSpikeBroken == false)
                {
                    stateSelector.Set(BackState.Nautral.ToString());
                }
            }

            RemoveResourceGlowImmediately();
            // The break effect is reparented under the scene object named Root, detaching it from
            // the slot's hierarchy so slot child toggling does not hide it.
            EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_SlotResource_Break", transform, true, effect =>
            {
                Transform root = GameObjectEx.Find<Transform>("Root");
                effect.transform.SetParent(root);
            }, null, false);

            isPresented = false;
        }

        #region Loot

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLoot(string lootId, int lootItemCount)
        {
            if (loot != null)
                Destroy(loot.gameObject);


            Transform scale = GameObjectEx.Find<Transform>("Root/Battlefield/CharacterLayer");

            // The lambda passed here destroys the box and clears loot, so a later SetLoot or
            // RemoveLoot sees null once it has run.
            loot = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_Happyholiday_PresentBox", base.transform.position, Quaternion.identity, null, ()=> {
                Destroy(loot.gameObject);
                loot = null;
            }, false);
            
            // Reparented under the character layer, keeping its world position.
            loot.transform.SetParent(scale, true);

            Camera mainCam = GameObjectEx.Find<Camera>("GameCamera");
            Image image = loot.transform.FindChildByName<Image>("Image");

            Vector2 itemSize = image.rectTransform.GetWorldSize();
            Vector2 tileSize = GetSize();

            Transform rot = loot.transform.FindChildByName("Rot");
            // Turns the Rot child to face the same way as the game camera. It is then lifted by
            // half the image height and pushed forward by a tenth of it.
            rot.LookAt(rot.position + mainCam.transform.forward, mainCam.transform.up);
            rot.Translate(0, itemSize.y * 0.5f, itemSize.y/10);
            // Offsets the box by a twentieth of the tile width along x and by a fifth of the tile
            // height back along z, using the Slot_Fill sprite size.
            loot.transform.Translate(new Vector3(tileSize.x * 0.5f / 10, 0, -tileSize.y / 5));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveLoot(string lootId, int lootItemCount)
        {
            if (loot != null)
            {
                Transform rot = loot.transform.FindChildByName("Rot");

                GameObject loop = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Happyholiday_PresentBox_Glow", rot.position, rot.rotation, true, null, null);
                loop.transform.SetParent(loot.transform.parent, true);

                loot.Play();
            }
        }

        #endregion
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCannotTargetWhenRecruit(bool isMyTeam, bool force = false)
        {
            SetGlowState(isMyTeam ? GlowState.CannotTargetWhenRecruit_My : GlowState.CannotTargetWhenRecruit_Opponent, force);
        }

        // 강제 배치/강제 제거가 가능한 칸인지 (DuelSceneMainModule.UpdateSlotGlowForForce*)
        public bool CanBattleForceCharacter { get; set; }
        public bool CanRemovedByForce { get; set; }

        /// <summary>
        /// Marks the slot as a usable target (focused glow) or clears the mark.
        /// </summary>
        public void MarkForUpdate_Enable(bool enable)
        {
            SetGlowState(enable ? GlowState.FocusedTarget : GlowState.NoGlow);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetGlowState(GlowState gState, bool force = false)
        {
			// force re-sends the state to the selector even when it already matches.
			if (!force && glowState == gState)
				return;

			glowState = gState;
			stateSelector.Set(gState.ToString());

			// Clearing the glow also hides the occupant's combat info and removes any arrow, so
			// callers don't need to clear them separately.
			if (glowState == GlowState.NoGlow)
			{
                if (Character != null) 
                    Character.DisableCombatInfo();
				SetArrowState(ArrowState.NoArrow);
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void SetArrowState(ArrowState aState)
        {
            if (arrowState == aState)
                return;

		    // The arrow uses its own selector, so arrow states don't clash with the back and glow
		    // names on the main selector.
		    arrowStateSelector.Set(aState.ToString());

            arrowState = aState;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRarityState(CardRarity rarity)
        {
            // Not deduplicated; the rarity name is sent to the border selector on every call.
            rarityStateSelector.Set(rarity.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRecommendationState(RecommendationState rState)
        {
            if (recommendationState == rState)
                return;

            recommendationState = rState;
            stateSelector.Set(rState.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRecomendDamage(int damage)
        {
            damageText.CheckDefaultFont().text = damage.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetArrowState(SlotEnum centerSlotEnum, SlotEnum targetSlotEnum, bool myPlayerNoIsOne)
        {
            int laneValue = targetSlotEnum.GetLane() - centerSlotEnum.GetLane();

            int lineValue = targetSlotEnum.GetLine() - centerSlotEnum.GetLine();
            if (myPlayerNoIsOne == false)
                lineValue *= -1;
            
            if (arrowEnumDictionary.Contains(laneValue, lineValue))
            {
                arrowEnumDictionary.TryGetValue(laneValue, lineValue, out ArrowState value);
                SetArrowState(value);
            }
            else
            {
                SetArrowState(ArrowState.NoArrow);
            }
        }

        #endregion

        #region State Check
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsState(BackState backState)
		{
			return this.backState == backState;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsState(GlowState glowState)
		{
			return this.glowState == glowState;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsState(ArrowState arrowState)
		{
			return this.arrowState == arrowState;
		}

        #endregion
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DetermineBackState(PlayerNo playerNo, bool isMine = false, bool isMatched = false)
        {
            switch (playerNo)
            {
                case PlayerNo.Player1:
                case PlayerNo.Player2:
                    {
						BackState bState;
                        if (isMatched) bState = isMine ? BackState.Occupied_Mine_Matched : BackState.Occupied_Oppo_Matched;
                        else bState = isMine ? BackState.Occupied_Mine : BackState.Occupied_Oppo;

						SetBackState(playerNo, bState);
                    }
                    return;
					
				case PlayerNo.Neutral:
					SetBackState(playerNo, BackState.Nautral);
					return;
				
				case PlayerNo.Unoccupied:
					SetBackState(playerNo, BackState.Unoccupied_Single);
					return;
            }
            Debug.LogError("알 수 없는 PlayerNo입니다.");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowRadar(bool isMine, int resource)
        {
            PlayableDirectorHelper border = null;
            PlayableDirectorHelper slot = null;

            float resultDelay = PresentationDataRepository.Data.BattlefieldRadar.ShowResourceDelay;

            border = DirectorTool.PlayOnce(BORDER_RADAR_NAME + (isMine ? string.Empty : INVERT_NAME), back, null, null, true);
            if (border == null) return;

            slot = DirectorTool.PlayOnce(SLOT_RADAR_NAME + (isMine ? string.Empty : INVERT_NAME), back, null, null, true);
            if (slot == null)
                return;
            // With borderGroup a child of back, placing the slot radar at its index and the border
            // radar one above leaves the slot radar drawn beneath borderGroup and the border radar
            // above it.
            int index = borderGroup.GetSiblingIndex();

            border.transform.SetSiblingIndex(index + 1);
            slot.transform.SetSiblingIndex(index);

            // The border effect copies the sprite of the current normal or broken border, so it
            // matches the slot's shape.
            if (isBroken)
                border.GetComponent<Image>().sprite = brokenBorder.sprite;
            else
                border.GetComponent<Image>().sprite = normalBorder.sprite;


            Color myColor = PresentationDataRepository.Data.BattlefieldRadar.MyColor;
            Color opponentColor = PresentationDataRepository.Data.BattlefieldRadar.OpponentColor;


            border.GetComponent<Image>().color = isMine ? myColor : opponentColor;
            slot.GetComponent<Image>().color = isMine ? myColor : opponentColor;


            SetResourceMessage message = new SetResourceMessage();
            message.Slot = this;
            message.Resource = resource;

            // The message is dispatched after resultDelay, while both effects start playing
            // immediately below.
            message.DelayedDispatch(resultDelay);

            border.Play();
            slot.Play();
        }

        /// <summary>
        /// True from Speak until the bubble's disappearance finishes, or until ForceSpeakEnd clears
        /// it.
        /// </summary>
        public bool IsSpeaking { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeHolder()
        {
            if (speechBubbleHolder == null)
            {
                speechBubbleHolder = new GameObject("SpeechBubbleHolder");
            }
            speechBubbleHolder.GetOrAddComponent<RectTransform>();
            speechBubbleHolder.transform.SetParent(this.gameObject.transform);
            speechBubbleHolder.transform.localPosition = Vector3.zero;
            speechBubbleHolder.transform.localScale = speechBubbleHolderScale;
            speechBubbleHolder.transform.localRotation = Quaternion.Euler(speechBubbleHolderRotation);
            
            Canvas canvas = speechBubbleHolder.GetOrAddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = defaultSortingOrder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeSpeechBubble()
        {
            if (speechBubble == null)
            {
                SpeechBubble speechBubbleSource = BundleResources.Load<SpeechBubble>("Prefabs/Cutscene/SpeechBubble");
                speechBubble = UnityEngine.Object.Instantiate(speechBubbleSource);
            }

            if(SlotEnum.GetLane() <= 1)
            {
                speechBubble.transform.localPosition = speechBubbleRightPosition;
            }
            else
            {
                speechBubble.transform.localPosition = speechBubbleLeftPosition;
            }

            speechBubble.gameObject.SetActive(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowSpeechBubble(string Speech, float Duration, SpeechBubbleType BubbleType)
        {

            InitializeSpeechBubble();

            if (isSpeakingInQueue == true)
                return;

            string word = Speech;
            
            if (string.IsNullOrEmpty(word))
                return;

            isSpeakingInQueue = true;
            float loadingTime = 0f;

            Sequence seq = DOTween.Sequence();

            seq.AppendDelayedCallback(loadingTime, () =>
            {
                Speak(word, BubbleType);
            });

            if (Duration > 0f)
            {
                seq.AppendDelayedCallback(Duration + 0.8f + loadingTime, () =>
                {
                    SpeakEnd();
                });
            }

            // A bubble already showing is force-closed, and the new sequence waits for the close
            // scale animation plus 0.05 seconds.
            if (IsSpeaking == true)
            {
                ForceSpeakEnd();
                //말풍선 열림 프레젠테이션 및 인게임 컷씬의 마지막을 강제 폐쇄할 경우, 말풍선 닫힘과 겹쳐 이전 누적 말풍선이 닫히지 않은 채로 화면에 남아있음. 0.05초간 폐쇄를 딜레이하여 1~2개만 누적되게끔 함.
                seq.SetDelay(CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration + 0.05f);
            }

            speakingSequence = seq;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Speak(string word, SpeechBubbleType speechBubbleType = SpeechBubbleType.Shout, int? overrideSortingOrder = null)
        {
            IsSpeaking = true;
            isSpeakingInQueue = false;
            
            speechBubble.transform.SetParent(speechBubbleHolder.transform, false);
            
            Canvas canvas = speechBubbleHolder.GetComponent<Canvas>();
            canvas.sortingOrder = overrideSortingOrder == null ? defaultSortingOrder : overrideSortingOrder.Value;
            
            string characterName = string.Empty;
            if (Character != null)
            {
                characterName = Character.Card.Name;
            }

            speechBubble.gameObject.SetActive(true);
            speechBubble.Initialize(speechBubbleType, characterName, word, speechBubbleHolder, 0.02f);
            speechBubble.PlayAppearanceWithOutCutsceneCount();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpeakEnd()
        {
            if (!IsSpeaking)
                return;

            if (speechBubbleHolder.IsDestroyed())
                return;

            Canvas canvas = speechBubbleHolder.GetComponent<Canvas>();
            canvas.sortingOrder = defaultSortingOrder;

            speechBubble.PlayDisappearance(false, () =>
            {
                speechBubble.gameObject.SetActive(false);
                IsSpeaking = false;
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ForceSpeakEnd()
        {
            if(speakingSequence != null)
            {
                speakingSequence.Kill(false);
                speakingSequence = null;
            }

            SpeakEnd();

            IsSpeaking = false;
        }

        /// <summary>
        /// Message payload whose fields line up with ShowSpeechBubble's parameters plus the target
        /// slot.
        /// </summary>
        public class SlotCutsceneSpeech : PresentationMessageBase
        {
            public string Speech;
            public float Duration;
            public SpeechBubbleType BubbleType;
            public SlotEnum SlotEnum;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SlotCutsceneSpeech()
            {
            }
        }
        /// <summary>
        /// Message payload naming a slot whose bubble should close. IsHideAll is a flag carried
        /// alongside it.
        /// </summary>
        public class HideSlotCutsceneSpeech : PresentationMessageBase
        {
            public SlotEnum SlotEnum;
            public bool IsHideAll;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public HideSlotCutsceneSpeech()
            {
            }
        }
        /// <summary>
        /// Message payload carrying the arguments of DetermineBackState together with the target
        /// slot.
        /// </summary>
        public class UpdateBackStateMessage : PresentationMessageBase
        {
            public SlotEnum SlotEnum;
            public PlayerNo PlayerNo;
            public bool IsMine;
            public bool IsMatched;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public UpdateBackStateMessage()
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector2 GetSize()
        {
            Sprite sprite = BundleResources.Load<Sprite>("Images/Battlefield/Slot_Fill");
            return sprite.bounds.size;
        }

        #region Link

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void Link(Slot slot, Character character)
		{
			if (slot != null)
			{
				slot.Character = character;
			}

			if (character != null)
			{
				character.Slot = slot;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Unlink(Slot slot, Character character)
		{
			if (slot != null)
			{
				slot.Character = null;
			}

			if (character != null)
			{
				character.Slot = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Link(Slot slot, Notice notice)
		{
			if (slot != null)
			{
				slot.Notice = notice;
			}

			if (notice != null)
			{
				notice.Slot = slot;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Unlink(Slot slot, Notice notice)
		{
			if (slot != null)
			{
				slot.Notice = null;
			}

			if (notice != null)
			{
				notice.Slot = null;
			}
		}

		#endregion
	}
}
