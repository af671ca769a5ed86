/*
 * Drives one player's leader billboard in a duel: a figure image turned to face the camera, with
 * idle, hit, appearance, spawn, break, loot and turn effects, plus a speech bubble for voiced
 * lines. Initialize must run first. It reads the leader data for the card, turns the billboard,
 * loads the sprite and effects, places the figure and measures an offscreen point, then starts the
 * idle loop and, in play mode, builds the bubble holders. Handlers filter messages by PlayerNo or
 * by speech side, and they schedule Speak and SpeakEnd on DOTween sequences. Speech state lives in
 * IsSpeaking, isSpeakingInQueue, isCutsceneSpeech and IsOpponentAllowedToSpeak, and each leader
 * reads the other leader's last flag before talking. Tweens are stored in ActiveTweenPool under
 * hash-code keys, so a new run of the same presentation can find, complete or rewind the previous
 * one.
 */
using ZenviRen.Cutscene;
using System;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;
using ZenviRen.Presentation;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.CommonTools;
using ZenviRen.DuelScene;
using DG.Tweening;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public partial class Leader : MonoBehaviour
    {
        /// <summary>
        /// Each value maps to the VoiceHelper.VoiceType of the same name in OnHandleNormalSpeech.
        /// StartOfTurn is the only type that skips the opposing leader's permission check. A value
        /// added here without a matching case makes that handler throw ArgumentOutOfRangeException.
        /// </summary>
        public enum SpeechType { StartOfTurn, MatchWin, AttackMove, FinishingAttack, UsingActionCard, CardSwitch, FirstShard, InsufficientShards, MaximumShards, ShardObtainA, ShardObtainB, ShardObtainC }
        // Me/MyLeader는 My, OppoLeader/OpponentLeader는 Opponent와 같다
        public enum SpeechTarget { My, Opponent, Both, Me = My, MyLeader = My, OppoLeader = Opponent, OpponentLeader = Opponent }
        /// <summary>
        /// Keys of bubbleHolderDictionary. InitializeSpeechBubble creates one holder for each of
        /// the two values, and Speak looks its holder up by this key.
        /// </summary>
        public enum SpeechLocation { Normal, AllOutAttack }

        /// <summary>
        /// Backing fields for the lazily found children below. Each stays null until its property
        /// is first read, and because Unity's overloaded null check treats a destroyed object as
        /// null, a destroyed child is searched for again. Some methods read these fields directly
        /// instead of through the properties, so they depend on an earlier property access. For
        /// example, InitializeImage reads billboardTransform after InitializeBillboard has touched
        /// BillboardTransform.
        /// </summary>
        private RectTransform billboardTransform;
        private RectTransform figureTransform;
        private RectTransform rearEffectLayer;
        private Image figureImage;
        private Camera gameCamera;
        private DuelModule _duelModule;
        private LeaderData data;
        private string leaderDesc;
        /// <summary>
        /// World position captured in Awake. Initialize re-reads it only while it is still
        /// Vector3.zero, and PlayDamaged snaps the root back to it before each hit movement.
        /// </summary>
        private Vector3 initialPosition;
        /// <summary>
        /// World position of the figure after the per-leader offsets are applied. PlayAppearance
        /// moves toward it and PlayDisappearance starts from it.
        /// </summary>
        private Vector3 figureOffsetPosition;
        /// <summary>
        /// World position found by the loop in InitializeTransform, where the tested image corner
        /// has been pushed off screen. It is the start point of the appearance move and the end
        /// point of the disappearance move.
        /// </summary>
        private Vector3 figureOffscreenPosition;
        private PlayableDirectorHelper turnEffectTimeline;
        private ParticleSystem turnLensEffect;
        private GameObject frontEffect;
        private GameObject backEffect;
        private GameObject lootEffect;
        private GameObject figureImageBreak;
        /// <summary>
        /// Sorting order given to each bubble holder canvas. Speak may replace it for one line, and
        /// SpeakEnd writes it back.
        /// </summary>
        [SerializeField] private int defaultSortingOrder;
        private SpeechBubble speechBubble;
        /// <summary>
        /// One holder GameObject per SpeechLocation, each parented under the figure. A second
        /// Initialize reuses and repositions the existing holders instead of creating new ones.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<SpeechLocation, GameObject> bubbleHolderDictionary = new System.Collections.Generic.Dictionary<SpeechLocation, GameObject>();
        /// <summary>
        /// Last voice index used for each voice type, keyed by the type's name. It is shared by
        /// every leader name spoken through this component and lets CreateSpeechInternal avoid
        /// repeating the previous line.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, int> voiceRecordCache = new System.Collections.Generic.Dictionary<string, int>();
        /// <summary>
        /// The most recent speech sequence. ForceSpeakEnd kills it, and a language change moves it
        /// to a new time.
        /// </summary>
        private Sequence speakingSequence;
        /// <summary>
        /// True from the moment a speech sequence is built until its first callback calls Speak.
        /// While it is true, new normal and cutscene speech is refused.
        /// </summary>
        private bool isSpeakingInQueue;
        private bool isCutsceneSpeech;
        /// <summary>
        /// Only one of these two holds a message after a speech starts. OnChangeLanguage dispatches
        /// whichever one is set again.
        /// </summary>
        private LeaderNormalSpeech lastNormalSpeechMsg;
        private LeaderCutsceneSpeech lastCursceneSpeechMsg;

        #region Game Objects

        public RectTransform BillboardTransform
        {
            get
            {
                if (billboardTransform == null)
                {
                    billboardTransform = gameObject.FindChild<RectTransform>("./Billboard");
                }
                return billboardTransform;
            }
        }

        public RectTransform FigureTransform
        {
            get
            {
                if (figureTransform == null)
                {
                    figureTransform = gameObject.FindChild<RectTransform>("./Billboard/Figure");
                }
                return figureTransform;
            }
        }

        public Transform RearEffectLayer
        {
            get
            {
                if (rearEffectLayer == null)
                {
                    rearEffectLayer = gameObject.FindChild<RectTransform>("./Billboard/Figure/RearEffectLayer");
                }
                return rearEffectLayer;
            }
        }

        public Image FigureImage
        {
            get
            {
                if (figureImage == null)
                {
                    figureImage = gameObject.FindChild<Image>("./Billboard/Figure/Image");
                }
                return figureImage;
            }
        }

        /// <summary>
        /// Unlike the other lookups, the camera is searched by scene path from the root, not under
        /// this leader's own hierarchy.
        /// </summary>
        public Camera GameCamera
        {
            get
            {
                if (gameCamera == null)
                {
                    gameCamera = GameObjectEx.Find<Camera>("Root/GameCamera");
                }
                return gameCamera;
            }
        }

        /// <summary>
        /// Resolved once from GameSystem and cached. CreateSpeechInternal reads the duel type from
        /// it, and the break effect reads MyPlayerNo from it.
        /// </summary>
        private DuelModule DuelModule
        {
            get
            {
                if (_duelModule == null)
                {
                    _duelModule = GameSystem.FindModule<DuelModule>();
                }
                return _duelModule;
            }
        }

        #endregion

        public bool HasSpine { get; private set; }

        public PlayerNo PlayerNo { get; private set; }
        /// <summary>
        /// Created on the first InitializeTransform as a child of the figure image and placed at
        /// the card's face position. The speech bubble and its holders anchor to it.
        /// </summary>
        public RectTransform FacePivot { get; private set; }
        /// <summary>
        /// Derived from the sign of world z in Initialize, not from PlayerNo. Only the break effect
        /// compares PlayerNo against MyPlayerNo.
        /// </summary>
        public bool IsOpponent { get; private set; }

        public string Name => data.Name;

        public string Desc => leaderDesc;

        public bool IsSpeaking { get; private set; }

        /// <summary>
        /// The opposing leader reads this flag before any speech other than StartOfTurn. A normal
        /// speech clears it, and the speech sequence sets it again half a second before the bubble
        /// closes.
        /// </summary>
        public bool IsOpponentAllowedToSpeak { get; private set; }
        public int CurrentHp { get; private set; }
        
        //-----------------------------------------------------------------------------
        // MonoBehaviour - Functions
        //-----------------------------------------------------------------------------
        
        void Awake()
        {
            // Captures the scene-placed position before Initialize or a hit movement can shift the
            // root.
            initialPosition = transform.position;
            GameSystem.RegisterObject(this);
        }

        void OnDestroy()
        {
            // Unregisters only while GameSystem still reports itself initialized.
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        //-----------------------------------------------------------------------------
        // Initialize
        //-----------------------------------------------------------------------------

        public void Initialize(PlayerNo playerNo, Card card, string leaderDesc = "")
        {
            PlayerNo = playerNo;
            // A leader at positive world z is the opponent, and z of exactly 0 counts as the own
            // side.
            IsOpponent = transform.position.z > 0f;

            // A zero position is treated as not captured yet. A leader really placed at the origin
            // would simply re-read its position here.
            if (initialPosition == Vector3.zero)
            {
                initialPosition = transform.position;
            }
            transform.position = initialPosition;
            // Name, the speech bubble header and the effect lookup all read this data, so it has
            // to be set before the steps below.
            data = LeaderDataRepository.Find(card.CardData.name);

            this.leaderDesc = leaderDesc;
            // The order of these steps matters. The billboard step caches billboardTransform for
            // InitializeImage. The image must be sized before InitializeTransform measures its
            // corners. The idle tween scales from the localScale that InitializeTransform sets.
            // The bubble holders need FacePivot and the figure scale.
            InitializeBillboard();
            InitializeImage(card.CardData.name);
            InitializeTransform(card.CardData.name);
            InitializeIdleAnimation();

            // The bubble is built only in play mode. Speak and SpeakEnd index the holder
            // dictionary, so they require this step to have run.
            if (Application.isPlaying)
            {
                InitializeSpeechBubble();
            }

            // Lets the opposing leader speak again after a re-initialize.
            IsOpponentAllowedToSpeak = true;
        }

        private void InitializeBillboard()
        {
            if (GameCamera == null)
            {
                Debug.LogError("카메라를 찾을 수 없습니다.");
                return;
            }
            // LookAt a point one unit along the camera's forward, with the camera's up, turns the
            // billboard parallel to the view plane instead of pointing it at the camera position.
            BillboardTransform.transform.LookAt(BillboardTransform.transform.position + GameCamera.transform.forward, GameCamera.transform.up);
        }

        public void InitializeImage(string cardName)
        {
            Sprite image = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character");

            FigureImage.sprite = image;
            FigureImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);

            // Copies the material so the later SetTexture and SetFloat calls, such as _MaskTex and
            // _OverlayRatio, change only this leader.
            FigureImage.material = Instantiate(FigureImage.material);

            Sprite sprite = BundleResources.Load<Sprite>("Images/Battlefield/LeaderAlpha");
            FigureImage.material.SetTexture("_MaskTex", sprite.texture);
            // The turn-scale effect is spawned once and left inactive until PlayTurnEffect. Later
            // Initialize calls reuse it but still write the new sprite into it below.
            if (turnEffectTimeline == null)
            {
                var effectPath = "Prefabs/FX/" + (!IsOpponent ? "Fx_Duel_Myturn_BillboardScale" : "Fx_Duel_Opponentturn_BillboardScale");
                var effect = EffectPrefabPool.Spawn(effectPath, FigureTransform);
                effect.SetActive(false);
                turnEffectTimeline = effect.GetOrAddComponent<PlayableDirectorHelper>();
            }

            // Every Image inside the turn effect receives the leader sprite at the same height, so
            // the scaling effect shows this figure.
            foreach (var turnEffectImage in turnEffectTimeline.GetComponentsInChildren<Image>())
            {
                turnEffectImage.sprite = image;
                turnEffectImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
            }

            // The lens glow is also spawned once, under the billboard. The own side moves it to a
            // fixed local offset, and the opponent keeps the prefab position.
            if (turnLensEffect == null)
            {
                var effectPath = "Prefabs/FX/" + (!IsOpponent ? "Fx_Duel_Myturn_LensGlow" : "Fx_Duel_Opponentturn_LensGlow");
                 
                GameObject lensEffectObject = EffectPrefabPool.Spawn(effectPath, billboardTransform);
                lensEffectObject.SetActive(false);
                turnLensEffect = lensEffectObject.GetComponent<ParticleSystem>();

                if (!IsOpponent)
                {
                    lensEffectObject.transform.localPosition = new Vector3(-0.4f, -0.08f, 0f);
                }
            }

            // Front and rear effects are created here only at HighQuality. After that, the
            // EffectPolishing setting toggles them in OnQualityChanged.
            if (GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption() == GraphicsConfigModule.QualityOption.HighQuality)
            {
                SetLeaderEffect(true);
            }
        }

        /// <summary>
        /// Always despawns any existing front and rear effect first, so true rebuilds them and
        /// false only clears them. A leader named "Me" is resolved to the player avatar's name
        /// before presentation data is read. A missing leader presentation entry or an empty path
        /// leaves the matching effect absent.
        /// </summary>
        private void SetLeaderEffect(bool active)
        {
            if (frontEffect != null)
            {
                EffectPrefabPool.Despawn(frontEffect);
                frontEffect = null;
            }

            if (backEffect != null)
            {
                EffectPrefabPool.Despawn(backEffect);
                backEffect = null;
            }

            if (!active)
            {
                return;
            }

            string leaderIconName = Name;
            if (leaderIconName.Equals("Me"))
            {
                AssetBundleManager.FindPlayerAvatarName(ref leaderIconName);
            }

            var presentationData = CardDataRepository.GetCardPresentationData(leaderIconName);

            if (presentationData.LeaderPresentationData == null)
            {
                return;
            }

            string frontEffectPath = presentationData.LeaderPresentationData.GetFrontEffectPath();
            if (!frontEffectPath.IsNullOrEmpty())
            {
                frontEffect = EffectTool.PlayLoop(frontEffectPath, FigureImage.transform);
            }

            string backEffectPath = presentationData.LeaderPresentationData.GetRearEffectPath();
            if(!backEffectPath.IsNullOrEmpty())
                backEffect = EffectTool.PlayLoop(backEffectPath, RearEffectLayer);
        }

        /// <summary>
        /// Builds an endless yoyo scale between the current localScale and localScale times scale.
        /// The opponent's tween starts startOffset seconds into the loop and the own side's starts
        /// at zero, so the two pulse out of phase. It is stored under IdleTweenHashCode, and with
        /// LeaderScaling off it is rewound and left paused straight away.
        /// </summary>
        private void InitializeIdleAnimation()
        {
            var duration = PresentationDataRepository.Data.Leader.LeaderIdleDuration;
            var scale = PresentationDataRepository.Data.Leader.LeaderIdleScale;
            var startOffset = PresentationDataRepository.Data.Leader.LeaderIdleStartOffset;
            var tween = FigureTransform.DOScale(FigureTransform.localScale * scale, duration);
            tween.SetLoops(-1, LoopType.Yoyo);

            if (IsOpponent)
            {
                tween.Goto(startOffset, true);
            }
            ActiveTweenPool.Instance.Add(IdleTweenHashCode(), tween);

            var valueBool = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.LeaderScaling).GetValueBool();

            if (!valueBool)
            {
                StopIdleAnimation();
            }
        }

        /// <summary>
        /// The key is the figure GameObject's hash. It is separate from the figure transform key
        /// used by the appearance tweens and from the root transform key used by PlayDamaged, so
        /// these tweens never replace each other in the pool.
        /// </summary>
        private int IdleTweenHashCode()
        {
            return FigureTransform.gameObject.GetHashCode();
        }

        private void InitializeTransform(string cardName)
        {
            if (cardName.Equals("Me"))
            {
                AssetBundleManager.FindPlayerAvatarName(ref cardName);
            }

            // The per-leader offsets are added to the common offsets, and the two scales multiply.
            // For example, a common scale of 1.2, a leader scale of 0.9 and reversal true give
            // localScale (-1.08, 1.08, 1.08), which mirrors the figure on x. Rotation applies only
            // around z.
            LeaderOffsetData data = LeaderDataRepository.GetOffsetData(cardName, LeaderDataResolutions.ScreenResolution.Res_Properly);
            var commonOffsetData = LeaderDataRepository.GetCommonOffsetData();
            if (IsOpponent)
            {
                FigureTransform.localPosition = commonOffsetData.OpponentPosition + data.OpponentPosition;
                var opponentReversal  = new Vector3(data.OpponentReversal ? -1 : 1, 1, 1);
                FigureTransform.localScale = opponentReversal * commonOffsetData.OpponentScale * data.OpponentScale;
                FigureTransform.localRotation = Quaternion.Euler(0f, 0f, data.OpponentRotation);
            }
            else
            {
                FigureTransform.localPosition = commonOffsetData.MyPosition + data.MyPosition;
                var myReversal = new Vector3(data.MyReversal ? -1 : 1, 1, 1);
                FigureTransform.localScale = myReversal * commonOffsetData.MyScale * data.MyScale;
                FigureTransform.localRotation = Quaternion.Euler(0f, 0f, data.MyRotation);
            }

            // Recorded after the offsets are applied. The search loop below moves the figure away
            // and then restores it to this point.
            figureOffsetPosition = FigureTransform.position;

            // Created only once. Later calls only reposition it.
            if (FacePivot == null)
            {
                FacePivot = new GameObject("Face Pivot").AddComponent<RectTransform>();
                FacePivot.SetParent(FigureImage.rectTransform);
            }

            // The face position comes from card view data, is converted by the ratio constant, and
            // is local to the image rect.
            FacePivot.localPosition = CardDataRepository.FindCardViewFaceData(cardName).FacePosition.ToVector2() * MagicNumbers.OLDTOCARD_RATIO;
            FacePivot.localRotation = Quaternion.identity;
            FacePivot.localScale = Vector3.one;
            FacePivot.sizeDelta = Vector2.one;

            //Get off screen position relative to the game camera
            float distanceFromBillboard = 0f;
            // Each step pushes the figure a quarter of its current z further along +z. For
            // example, a figure at z = 8 moves by 2 per iteration.
            Vector3 figurePosition = FigureTransform.position;
            float distanceBetweenCameraAndBillboard = figurePosition.z / 4.0f;
            Vector2 screenCenter = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
            float screenCenterSquared = screenCenter.sqrMagnitude;

            Vector3[] worldCorners = new Vector3[4];

            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
            // order. The opponent therefore tests its bottom-left corner and the own side tests
            // its top-right corner.
            int cornerIndex = IsOpponent ? 0 : 2;

            //Move the image away from the billboard until it is offscreen
            do {
                distanceFromBillboard += distanceBetweenCameraAndBillboard;

                FigureTransform.position = FigureTransform.position + new Vector3(0, 0, distanceBetweenCameraAndBillboard);
                FigureImage.rectTransform.GetWorldCorners(worldCorners);

                // Uses the gameCamera field, which was filled when InitializeBillboard read
                // GameCamera. The corner's screen point is measured from the screen center.
                Vector2 transformPosition = gameCamera.WorldToScreenPoint(worldCorners[cornerIndex]);
                transformPosition -= screenCenter;

                // The loop stops once the corner lies at least half a screen diagonal from the
                // center. At 1920x1080 the threshold is 960² + 540² = 1,213,200. A corner offset
                // of (1000, 500) gives 1,250,000, so the loop stops, records the position and puts
                // the figure back.
                if(transformPosition.sqrMagnitude >= screenCenterSquared)
                {
                    figureOffscreenPosition = FigureTransform.position;
                    FigureTransform.position = figureOffsetPosition;
                    break;
                }

            } while (true);
        }

        /// <summary>
        /// Instantiates the bubble once and reuses it. Each call resets it to a hidden Shout bubble
        /// with empty text, anchored to FacePivot.
        /// </summary>
        private void InitializeSpeechBubble()
        {
            var speechBubbleHolderPrefab = BundleResources.Load<SpeechBubble>("Prefabs/Cutscene/SpeechBubble");
            if (speechBubble == null)
            {
                speechBubble = Instantiate(speechBubbleHolderPrefab);
            }
            speechBubble.transform.localPosition = Vector3.zero;
            speechBubble.Initialize(SpeechBubbleType.Shout, string.Empty, string.Empty, FacePivot.gameObject);
            speechBubble.gameObject.SetActive(false);

            const SpeechLocation allOutAttack = SpeechLocation.AllOutAttack;
            var offset = new Vector3(0.5f, 1f, 0f);
            // The holder is a child of the figure, so its local offset gets scaled by the figure.
            // Dividing by the x scale cancels that for a uniform scale. For example, scale 2 turns
            // (0.5, 1) into local (0.25, 0.5), and a mirrored x scale flips the offset back to the
            // same side.
            InitializeHolder(
                allOutAttack,
                offset / figureTransform.transform.localScale.x,
                1f
            );

            const SpeechLocation speechLocation = SpeechLocation.Normal;
            // The Normal holder uses a fixed offset for each side. The opponent's text is scaled
            // to 1.7 divided by the figure's x scale, while the own side stays at 1.
            var textReversalSpeechPosition = !IsOpponent ?
                    new Vector3(0.798f, 0.826f, 0f) : new Vector3(-1.108f, -0.9f, 0f);
            var textScale = IsOpponent ? 1.7f / figureTransform.transform.localScale.x : 1f;
            
            InitializeHolder(
                speechLocation,
                textReversalSpeechPosition,
                textScale
            );
        }

        /// <summary>
        /// The holder is first moved to the face pivot, then shifted by the local offset. Its
        /// rotation is the negated figure rotation, and since the figure turns only around z, that
        /// keeps the text upright. The overridden canvas sorting lets the bubble sort by
        /// defaultSortingOrder independently of the parent canvas.
        /// </summary>
        private void InitializeHolder(SpeechLocation speechLocation, Vector3 offset, float scale)
        {
            GameObject holder;
            if (bubbleHolderDictionary.ContainsKey(speechLocation))
            {
                holder = bubbleHolderDictionary[speechLocation];
            }
            else
            {
                holder = new GameObject(speechLocation + "Holder");
            }

            holder.GetOrAddComponent<RectTransform>();
            holder.transform.SetParent(figureTransform);
            holder.transform.position = FacePivot.position;
            holder.transform.localPosition += offset;
            holder.transform.localScale = FigureImage.transform.localScale * scale;
            holder.transform.localEulerAngles = -figureTransform.localEulerAngles;

            var canvas = holder.GetOrAddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = defaultSortingOrder;
            bubbleHolderDictionary[speechLocation] = holder;
        }

        //-----------------------------------------------------------------------------
        // Message Handlers
        //-----------------------------------------------------------------------------
        #region LeaderSpeechMessages
        
        [Handler]
        private void OnHandle(SetLeaderHpMessage msg)
        {
            // Each leader keeps only its own player's HP.
            if (msg.Player != PlayerNo) return;
            CurrentHp = msg.Hp;
        }

        [Handler]
        void OnChangeLanguage(ChangeLanguageMessage changeLang) 
        {
            // Dispatches the last speech message again, moves the current sequence to the
            // one-second mark without playing it, and finishes the bubble's typing animation at
            // once.
            if (lastNormalSpeechMsg != null)
            {
                lastNormalSpeechMsg.Dispatch();
                speakingSequence.Goto(1f, false);
                speechBubble.CompleteTextAnimation();
            }

            if (lastCursceneSpeechMsg != null)
            {
                lastCursceneSpeechMsg.Dispatch();
                speakingSequence.Goto(1f, false);
                speechBubble.CompleteTextAnimation();
            }
        }

        public class LeaderNormalSpeech : PresentationMessageBase
        {
            public SpeechType SpeechType;
            public SpeechTarget SpeechTarget;
            public SpeechBubbleType BubbleType;
            public float Duration;
            public string LeaderName;
            public int SpeechIndex;

            public LeaderNormalSpeech()
            {
                // -1 is the default starting index passed by reference into CreateSpeechInternal,
                // and VoiceHelper may replace it.
                SpeechIndex = -1;
            }
        }

        [Handler]
        private void OnHandleNormalSpeech(LeaderNormalSpeech msg)
        {
            // While a cutscene line belongs to this leader, all normal speech is ignored.
            if (isCutsceneSpeech) return;

            // Both matches either side. Otherwise the message must name this leader's side.
            var target = IsOpponent ? SpeechTarget.Opponent : SpeechTarget.My;
            bool canSpeak = msg.SpeechTarget == target || msg.SpeechTarget == SpeechTarget.Both;
            if (!canSpeak)
            {
                return;
            }

            // Only one speech at a time. A line that is queued or already showing makes the new
            // one drop.
            if (isSpeakingInQueue || IsSpeaking)
                return;

            // Apart from start-of-turn lines, this leader stays silent while the opposing leader's
            // permission flag is down, which is for most of that leader's own speech.
            if (msg.SpeechType != SpeechType.StartOfTurn)
            {
                var battlefield = GameSystem.FindModule<BattlefieldModule>();
                if (!battlefield.GetRelativeOpponentLeader(PlayerNo).IsOpponentAllowedToSpeak)
                {
                    return;
                }
            }

            string speechWord;
            float soundDuration = -1f;
            var totalDelay = 0f;

            // StartOfTurn waits 0.1 s and CardSwitch waits 0.6 s, and the other types start at
            // once. The same delay goes to the voice, so the sound and the bubble start together.
            // UsingActionCard uses this leader's own Name, not the name in the message.
            switch (msg.SpeechType)
            {
                case SpeechType.StartOfTurn: {
                    totalDelay = 0.1f;
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.StartOfTurn, out soundDuration, msg.SpeechIndex, totalDelay);
                    break;
                }
                case SpeechType.MatchWin: {
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.MatchWin, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.AttackMove: {
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.AttackMove, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.FinishingAttack: {
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.FinishingAttack, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.UsingActionCard: {
                    DuelSceneMainModule DuelSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
                    // The action-card line is spoken only while HasNoInputAfterActionCard is true.
                    if (!DuelSceneModule.HasNoInputAfterActionCard)
                    {
                        DuelSceneModule.HasNoInputAfterActionCard = false;
                        return;
                    }
                    speechWord = CreateSpeechInternal(Name, VoiceHelper.VoiceType.UsingActionCard, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.FirstShard: {
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.FirstShard, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.ShardObtainA: {
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.ShardObtainA, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.ShardObtainB: {
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.ShardObtainB, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.ShardObtainC: {
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.ShardObtainC, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.MaximumShards: {
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.MaximumShards, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.InsufficientShards: {
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.InsufficientShards, out soundDuration, msg.SpeechIndex);
                    break;
                }
                case SpeechType.CardSwitch: {
                    totalDelay = 0.6f;
                    speechWord = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.CardSwitch, out soundDuration, msg.SpeechIndex, totalDelay);
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // An empty script means nothing was chosen. CreateSpeechInternal returns before
            // playing a voice in that case, so neither sound nor bubble appears.
            if (speechWord.IsNullOrEmpty())
                return;

            lastNormalSpeechMsg = msg;
            lastCursceneSpeechMsg = null;

            // Setting this flag blocks further speech at once, even though Speak runs only after
            // totalDelay.
            isSpeakingInQueue = true;
            IsOpponentAllowedToSpeak = false;
            var sequence = DOTween.Sequence();
            sequence.AppendDelayedCallback(totalDelay, () =>
            {
                Speak(speechWord, SpeechLocation.Normal, msg.BubbleType);
            });

            // A negative soundDuration means no voice length is known, so the message duration
            // plus 0.8 s is used. For example, no voice, Duration 2 and CardSwitch give 2 + 0.8 +
            // 0.6 = 3.4. A 2.5 s voice with StartOfTurn gives 2.5 + 0.1 = 2.6.
            var totalDuration = soundDuration < 0
                ? msg.Duration + 0.8f + totalDelay
                : soundDuration + totalDelay;

            // The three steps use the delays totalDelay, totalDuration − 0.5 (never below 0) and
            // 0.5. For the 3.4 example above, those are 0.6, 2.9 and 0.5, so permission returns
            // half a second before SpeakEnd.
            var disappearDelay = Mathf.Max(0, totalDuration - 0.5f);
            sequence.AppendDelayedCallback(disappearDelay, () =>
            {
                IsOpponentAllowedToSpeak = true;
            });
            sequence.AppendDelayedCallback(0.5f, () =>
            {
                SpeakEnd();
            });

            if (IsSpeaking)
            {
                ForceSpeakEnd();
                sequence.SetDelay(CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration + 0.05f);
            }
            speakingSequence = sequence;
        }

        /// <summary>
        /// Gets the script for this leader, side, voice type and duel type, and VoiceHelper may
        /// update the index by reference. If that index equals the last one cached for the voice
        /// type, the next index is tried instead. For example, if the last was 2 and VoiceHelper
        /// resolves 2, index 3 is used, and if 3 has no script the result is empty and no voice
        /// plays. Only a non-empty line is recorded and played, and the voice's duration is
        /// returned.
        /// </summary>
        private string CreateSpeechInternal(string leaderName,
                                            VoiceHelper.VoiceType voiceType,
                                            out float soundDuration,
                                            int soundIndex,
                                            float delay = 0f)
        {
            DuelParameter.DuelType duelType = DuelModule.Duel.DuelType;
            string speechWord = VoiceHelper.GetVoiceScript(leaderName, !IsOpponent, voiceType, duelType, ref soundIndex);

            int lastSpeechIndex = -1;
            if (voiceRecordCache.TryGetValue(voiceType.ToString(), out lastSpeechIndex) &&
                soundIndex == lastSpeechIndex)
            {
                soundIndex++;
                speechWord = VoiceHelper.GetVoiceScript(leaderName, !IsOpponent, voiceType, duelType, ref soundIndex);
            }

            if (speechWord.IsNullOrEmpty())
            {
                soundDuration = -1.0f;
                return string.Empty;
            }

            voiceRecordCache.AddOrUpdate(voiceType.ToString(), soundIndex);
            soundDuration = VoiceHelper.PlayVoice(leaderName, voiceType, soundIndex, delay);
            return speechWord;
        }

        /// <summary>
        /// The text comes from SpeechFunc when the message is handled, so dispatching it again
        /// after a language change calls SpeechFunc again.
        /// </summary>
        public class LeaderCutsceneSpeech : PresentationMessageBase { public Func<string> SpeechFunc; public SpeechTarget SpeechTarget; public SpeechBubbleType BubbleType; public float Duration; public string LeaderName; }

        public class HideLeaderCutsceneSpeech : PresentationMessageBase { public SpeechTarget SpeechTarget; }

        [Handler]
        private void OnHandleCutsceneSpeech(LeaderCutsceneSpeech msg)
        {
            var target = IsOpponent ? SpeechTarget.Opponent : SpeechTarget.My;
            bool canSpeak = msg.SpeechTarget == target || msg.SpeechTarget == SpeechTarget.Both;
            if (!canSpeak)
            {
                return;
            }

            // Only a queued line blocks a cutscene line. A bubble already showing is cut off by
            // ForceSpeakEnd below.
            if (isSpeakingInQueue)
                return;

            var speechWord = msg.SpeechFunc();
            var totalDelay = 0f;

            if (speechWord.IsNullOrEmpty())
                return;

            lastNormalSpeechMsg = null;
            lastCursceneSpeechMsg = msg;

            // The flag is set only when this leader speaks the line, so SpeakEnd clears it; it
            // mutes this leader's normal speech until then.
            isCutsceneSpeech = true;
            isSpeakingInQueue = true;

            var sequence = DOTween.Sequence();
            sequence.AppendDelayedCallback(totalDelay, () =>
            {
                Speak(speechWord, SpeechLocation.Normal, msg.BubbleType);
            });
            // A Duration of zero or less schedules no end, so the bubble stays until
            // HideLeaderCutsceneSpeech or another call to SpeakEnd. Duration 3 ends it 3.8 s after
            // Speak.
            if (msg.Duration > 0)
            {
                var duration = msg.Duration + 0.8f + totalDelay;
                sequence.AppendDelayedCallback(duration, () =>
                {
                    SpeakEnd();
                });
            }

            // After an interruption, the new sequence waits for the bubble scale duration plus
            // 0.05 s, so Speak runs only after the old bubble's disappearance has started.
            if (IsSpeaking)
            {
                ForceSpeakEnd();
                sequence.SetDelay(CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration + 0.05f);
            }
            speakingSequence = sequence;
        }

        [Handler]
        private void OnHandleCutsceneSpeech(HideLeaderCutsceneSpeech msg)
        {
            var target = IsOpponent ? SpeechTarget.Opponent : SpeechTarget.My;
            bool canSpeak = msg.SpeechTarget == target || msg.SpeechTarget == SpeechTarget.Both;
            if (!canSpeak)
            {
                return;
            }

            // SpeakEnd does nothing when this leader is not speaking, so hiding a silent side has
            // no effect.
            SpeakEnd();
        }

        [Handler]
        private void OnPlayDamaged(HitLeaderMessage msg)
        {
            if (msg.Player == PlayerNo)
            {
                PlayDamaged(msg.HitEffect, msg.FinalAttack, msg.MuteSound);
            }
        }

        [Handler]
        private void OnQualityChanged(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
        {
            // LeaderScaling restarts the idle loop from its start or rewinds it and pauses it.
            if (msg.ConfigType == GraphicsConfigModule.ConfigType.LeaderScaling)
            {
                if(msg.ConfigValue.GetValueBool())
                {
                    ResumeIdleAnimation();
                }
                else
                {
                    StopIdleAnimation();
                }
            }

            if(msg.ConfigType == GraphicsConfigModule.ConfigType.EffectPolishing)
            {
                // The setting is inverted here: true removes the front and rear effects, and false
                // rebuilds them whatever the quality level is.
                var active = !msg.ConfigValue.GetValueBool();
                SetLeaderEffect(active);
            }
        }


        [Handler]
        private void OnHandle(PlayLeaderLootEffectMessage msg)
        {
            // A running loot effect is destroyed and replaced, so repeated messages restart it
            // rather than stacking.
            if(PlayerNo == msg.Player)
            {
                if(lootEffect != null)
                {
                    EffectTool.Destroy(lootEffect);
                }

                lootEffect = EffectTool.PlayOnce("Prefabs/FX/Fx_DuelLeader_BuffCry_A", figureImage.transform, true);

                // Each of the three named particle systems is sized to the image rect and given
                // the leader's texture, then the whole effect is tinted Yellow.
                string[] faceEffectName = { "Fx_BuffImage_01", "Fx_BuffImage_02", "Fx_BuffImage_White" };
                foreach(var effectName in faceEffectName)
                {
                    var particleSystme = lootEffect.FindChildByName<ParticleSystem>(effectName);
                    var main = particleSystme.main;
                    main.startSizeX = new ParticleSystem.MinMaxCurve(figureImage.rectTransform.sizeDelta.x);
                    main.startSizeY = new ParticleSystem.MinMaxCurve(figureImage.rectTransform.sizeDelta.y);

                    var setter = particleSystme.GetComponent<MaterialTextureSetter>();
                    setter.ApplyMainTexture(figureImage.mainTexture, MaterialTextureSetter.TextureSoruce.LeaderImage);
                }

                var colorSelector = lootEffect.GetComponent<ColorSelector>();
                colorSelector.Apply("Yellow");
            }
        }

#endregion

        //-----------------------------------------------------------------------------
        // Presentation
        //-----------------------------------------------------------------------------

        public void Speak(string word, SpeechLocation speechLocation, SpeechBubbleType speechBubbleType = SpeechBubbleType.Shout, int? overrideSortingOrder = null, float perCharacterDelay = 0.02f)
        {
            // Clears the queued flag and marks this leader as speaking. The holder for the
            // location must exist, so the speech bubble must have been initialized in play mode
            // first.
            IsSpeaking = true;
            isSpeakingInQueue = false;

            var bubbleHolder = bubbleHolderDictionary[speechLocation];
            // Passing false keeps the bubble's local layout under the holder instead of its old
            // world position.
            speechBubble.transform.SetParent(bubbleHolder.transform, false);

            var canvas = bubbleHolder.GetComponent<Canvas>();
            // A null override falls back to defaultSortingOrder.
            canvas.sortingOrder = overrideSortingOrder ?? defaultSortingOrder;

            bubbleHolder.SetActive(true);
            speechBubble.gameObject.SetActive(true);
            speechBubble.Initialize(speechBubbleType, data.Name, word, FacePivot.position, perCharacterDelay);
            speechBubble.PlayAppearanceWithOutCutsceneCount();
        }

        public void SpeakEnd()
        {
            // The flags are cleared only in the disappearance callback. IsSpeaking therefore stays
            // true while the bubble animates out, which keeps new normal speech blocked until it
            // has closed.
            if (!IsSpeaking)
                return;

            var speechBubbleHolder = bubbleHolderDictionary[SpeechLocation.Normal];
            // Returns quietly when the holder has already been destroyed.
            if (speechBubbleHolder.IsDestroyed())
                return;

            var canvas = speechBubbleHolder.GetComponent<Canvas>();
            canvas.sortingOrder = defaultSortingOrder;
            speechBubble.PlayDisappearance(false, () => {
                speechBubble.gameObject.SetActive(false);
                speechBubbleHolder.SetActive(false);
                IsSpeaking = false;
                isCutsceneSpeech = false;
            });
        }

        /// <summary>
        /// Kills the pending sequence so its scheduled permission and end callbacks never run, then
        /// clears IsSpeaking and restores permission at once. isCutsceneSpeech is still cleared
        /// only by the disappearance callback started in SpeakEnd.
        /// </summary>
        public void ForceSpeakEnd()
        {
            SpeakEnd();
            if (speakingSequence != null)
            {
                speakingSequence.Kill();
                speakingSequence = null;
            }
            IsSpeaking = false;
            IsOpponentAllowedToSpeak = true;
        }

        public void PlayDamaged(string hitEffectName = "", bool finalAttack = false, bool muteSound = false)
        {
            var duration = PresentationDataRepository.Data.Leader.LeaderHitDuration;
            var ease = PresentationDataRepository.Data.Leader.LeaderHitMoveEase;
            var leaderHitMoveY = PresentationDataRepository.Data.Leader.LeaderHitMoveY;
            // The shake strength is stored in hundredths. For example, 25 becomes 0.25.
            var leaderHitShakeStrength = PresentationDataRepository.Data.Leader.LeaderHitShakeStrength / 100f;
            var leaderHitShakeVibrato = PresentationDataRepository.Data.Leader.LeaderHitShakeVibrato;

            if (Name == "BlackPantherTChalla")
            {
                DirectorTool.PlayOnce("Prefabs/FX/Fx_DuelLeader_BlackPanther_ReflectAccrue", FigureImage.transform, null, null, true);
            }
            if (Name == "BlackPantherModernTChalla")
            {
                DirectorTool.PlayOnce("Prefabs/FX001/Fx_DuelLeader_BlackPanther_Modern_ReflectAccrue", FigureImage.transform, null, null, true);
            }

            // Final attack case
            if (finalAttack)
            {
                if (IsOpponent)
                {
                    hitEffectName = "Prefabs/FX/Fx_DuelLeader_FinishHit_Opponent";
                }
                else
                {
                    hitEffectName = "Prefabs/FX/Fx_DuelLeader_FinishHit_My";
                }
            }

            // The hit effect plays at half time scale and sorting order 50 under the billboard,
            // and muteSound is passed on to it.
            if (!hitEffectName.IsNullOrEmpty())
            {
                EffectTool.PlayOnce(hitEffectName, billboardTransform, true, (effect) =>
                {
                    var effectController = effect.GetOrAddComponent<EffectController>();
                    effectController.SetTimeScale(0.5f);
                    effect.GetOrAddComponent<SortingGroup>().sortingOrder = 50;
                }, null, muteSound);
            }

            // The previous hit sequence under the root transform's key is rewound, which puts back
            // the original color and position, so overlapping hits start clean.
            var prevTween = ActiveTweenPool.Instance.FindTween(transform.GetHashCode());
            prevTween?.Rewind(true);
            var floatSequence = DOTween.Sequence();
            ActiveTweenPool.Instance.Add(transform.GetHashCode(), floatSequence);

            // The flash uses three equal parts. First the image goes yellow while _OverlayRatio
            // rises to 1, then it goes red, then white while the ratio falls back to 0. A duration
            // of 0.6 gives 0.2 s per part.
            var overlayRatio = 0f;
            {
                var shakeUpDuration = duration / 3;
                var FadeRed = DOTween.Sequence();
                FadeRed.Append(FigureImage.DOColor(Color.yellow, shakeUpDuration));
                FadeRed.Join(DOTween.To(() => overlayRatio, ratio =>
                {
                    overlayRatio = ratio;
                    FigureImage.material.SetFloat("_OverlayRatio", overlayRatio);
                }, 1f, shakeUpDuration));

                FadeRed.Append(FigureImage.DOColor(Color.red, shakeUpDuration));
                FadeRed.Append(FigureImage.DOColor(Color.white, shakeUpDuration));
                FadeRed.Join(DOTween.To(() => overlayRatio, ratio =>
                {
                    overlayRatio = ratio;
                    FigureImage.material.SetFloat("_OverlayRatio", overlayRatio);
                }, 0f, shakeUpDuration));

                floatSequence.Join(FadeRed);
            }

            // Resetting the position before the relative move keeps repeated hits from drifting
            // the root.
            transform.position = initialPosition;

            // The root moves along z by leaderHitMoveY / 100, toward +z for the opponent and −z
            // for the own side, then back, each leg lasting half the duration. For example, 40
            // gives 0.4 units out and back.
            var distanceFromScreen = leaderHitMoveY / 100f;
            var cameraMove = transform.DOMoveZ(IsOpponent ? distanceFromScreen : -distanceFromScreen, duration / 2).SetEase(ease);
            cameraMove.SetLoops(2, LoopType.Yoyo);
            cameraMove.SetRelative();
            floatSequence.Join(cameraMove);

            // A final attack uses a fixed short shake with time scale 0.1. Other hits shake for
            // the full duration using the configured strength and vibrato. Both use randomness 90,
            // no snapping and a fade-out.
            if (finalAttack)
            {
                var shipDamagedShake = FigureTransform.DOShakePosition(0.15f, 0.2f, 150, 90, false, true);
                shipDamagedShake.timeScale = 0.1f;

                floatSequence.Join(shipDamagedShake);
            }
            else
            {
                var leaderShake = FigureTransform.DOShakePosition(
                    duration,
                    leaderHitShakeStrength,
                    leaderHitShakeVibrato,
                    90, false, true
                );
                floatSequence.Join(leaderShake);
            }

            Holder.Add(floatSequence);
        }

        public void SetGlow(bool enable) { }


        /// <summary>
        /// Picks blue when PlayerNo is the duel's own player and red otherwise, then spawns the
        /// effect inactive at the figure's position and scale. It must run before PlayBreak, and
        /// until then GetBreakEffectDuration returns 0.
        /// </summary>
        public void InitiailzeImageBreakEffect()
        {
            string effectName = (PlayerNo == DuelModule.Duel.MyPlayerNo) ?
                "Prefabs/FX/Fx_Leader_Billboard_Break_blue" :
                "Prefabs/FX/Fx_Leader_Billboard_Break_red";
            figureImageBreak = EffectPrefabPool.Spawn(effectName);
            figureImageBreak.transform.SetParent(FigureTransform);
            figureImageBreak.transform.position = FigureTransform.position;
            figureImageBreak.transform.localScale = FigureTransform.localScale;
            figureImageBreak.SetActive(false);
            {
                figureImageBreak.transform.localRotation = Quaternion.identity;
                // The own player's break sorts at 10 and the other player's at −10. The break mesh
                // is textured with the leader's current image.
                figureImageBreak.GetOrAddComponent<SortingGroup>().sortingOrder = (PlayerNo != DuelModule.Duel.MyPlayerNo) ? -10 : 10;

                var renderer = figureImageBreak.FindChildByName<SkinnedMeshRenderer>("Billboard_Leader_Break");
                renderer.material.SetTexture("_MainTex", FigureImage.mainTexture);
            }
        }

        public float GetBreakEffectDuration()
        {
            if (figureImageBreak == null)
            {
                return 0f;
            }
            PlayableDirectorHelper breakEffect = figureImageBreak.GetComponent<PlayableDirectorHelper>();

            return breakEffect.Duration;
        }

        /// <summary>
        /// True only between PlayBreak activating the effect and its destruction when the timeline
        /// completes.
        /// </summary>
        public bool IsPlayingBreakEffect()
        {
            return figureImageBreak != null && figureImageBreak.activeInHierarchy;
        }

        public void PlayBreak()
        {
            // The figure is hidden even when the break effect was never initialized.
            FigureImage.gameObject.SetActive(false);
            if (figureImageBreak == null)
            {
                Debug.LogError("figureImageBreak가 초기화되지 않았습니다.");
                return;
            }

            figureImageBreak.SetActive(true);
            var breakEffect = figureImageBreak.GetComponent<PlayableDirectorHelper>();

            // Object.Destroy on completion makes the field compare equal to null afterwards, so
            // IsPlayingBreakEffect turns false and the duration becomes 0.
            breakEffect.SetOnComplete(() =>
            {
                Destroy(figureImageBreak);
            });
            // A break that is already playing is not restarted, and its sound does not repeat.
            if (!breakEffect.IsPlaying)
            {
                breakEffect.Play();
                SoundModule.PlaySoundGroup("Bf_Combat_LeaderDestroy");
            }
        }

        public void PlayAppearance()
        {
            // Completing the previous appearance or disappearance tween snaps it to its end first,
            // so its completion callback runs before the new move starts. Uses the figureTransform
            // field that Initialize filled.
            var prevTween = ActiveTweenPool.Instance.FindTween(figureTransform.GetHashCode());
            if (prevTween != null)
            {
                prevTween.Complete();
            }

            FigureImage.gameObject.SetActive(true);
            var duration = PresentationTimingConstants.LeaderAppearDuration;
            var ease = PresentationTimingConstants.LeaderAppearEase;
            figureTransform.position = figureOffscreenPosition;
            var tween = figureTransform.DOMove(figureOffsetPosition, duration).SetEase(ease);
            Holder.Add(tween);
            ActiveTweenPool.Instance.Add(figureTransform.GetHashCode(), tween);

            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_Release");
        }

        /// <summary>
        /// Shows the figure and places it at once, without a tween.
        /// </summary>
        public void DirectAppearance()
        {
            FigureImage.gameObject.SetActive(true);
            figureTransform.position = figureOffsetPosition;
        }

        public void PlayDisappearance()
        {
            var prevTween = ActiveTweenPool.Instance.FindTween(figureTransform.GetHashCode());
            if (prevTween != null)
            {
                prevTween.Complete();
            }

            var duration = PresentationTimingConstants.LeaderDisappearDuration;
            var ease = PresentationTimingConstants.LeaderDisappearEase;
            // Always starts from the on-screen point, whatever the current position is, and hides
            // the image when the move completes.
            figureTransform.position = figureOffsetPosition;
            var tween = figureTransform.DOMove(figureOffscreenPosition, duration).SetEase(ease)
                .OnComplete(() =>
                    FigureImage.gameObject.SetActive(false)
                );
            Holder.Add(tween);
            ActiveTweenPool.Instance.Add(figureTransform.GetHashCode(), tween);
        }

        /// <summary>
        /// Rewind returns the idle loop to its start scale and leaves it paused. In edit mode the
        /// pool is not touched.
        /// </summary>
        public void StopIdleAnimation()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            var prevTween = ActiveTweenPool.Instance.FindTween(IdleTweenHashCode());
            if (prevTween != null)
            {
                prevTween.Rewind();
            }
        }
        
        /// <summary>
        /// Restart plays the idle loop again from its start.
        /// </summary>
        public void ResumeIdleAnimation()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            var prevTween = ActiveTweenPool.Instance.FindTween(IdleTweenHashCode());
            if (prevTween != null)
            {
                prevTween.Restart();
            }
        }

        public void PlaySpawn()
        {
            FigureImage.gameObject.SetActive(false);

            // This is the material copy made in InitializeImage, so the copy made on completion
            // keeps its mask texture.
            var originalMaterial = FigureImage.material;
            var spawnMaterial = BundleResources.Load<Material>("Materials/Ch_slot_OpponentLeader_Spawn");

            float slideValue = 0f;
            var spawnSequence = DOTween.Sequence();

            // The back and front spawn effects play first, sorted at −11 and −9, and the figure
            // stays hidden for the spawn duration.
            spawnSequence.AppendCallbackFix(() =>
            {
                EffectTool.PlayOnce("Prefabs/FX/Fx_DuelLeader_OpponentLeader_Spawn_Back", figureTransform, true, (effect) =>
                {
                    effect.GetOrAddComponent<SortingGroup>().sortingOrder = -11;
                });

                EffectTool.PlayOnce("Prefabs/FX/Fx_DuelLeader_OpponentLeader_Spawn_Front", figureTransform, true, (effect) =>
                {
                    effect.GetOrAddComponent<SortingGroup>().sortingOrder = -9;
                });
            });
            var SpawnDuration = PresentationTimingConstants.LeaderSpawnDuration;
            spawnSequence.AppendIntervalFix(SpawnDuration);

            // The figure is shown with a fresh copy of the spawn material and _Slide set to 0, and
            // then _Slide tweens to 1.1 over one second.
            spawnSequence.AppendCallbackFix(() =>
            {
                FigureImage.material = new Material(spawnMaterial);
                FigureImage.material.SetFloat("_Slide", slideValue);
                FigureImage.gameObject.SetActive(true);
            });

            spawnSequence.Append(DOTween.To(() => slideValue, (t) =>
            {
                slideValue = t;
                FigureImage.material.SetFloat("_Slide", slideValue);
            }, 1.1f, 1f));

            spawnSequence.OnComplete(() =>
            {
                FigureImage.material = new Material(originalMaterial);
            });

            Holder.Add(spawnSequence);
        }
        /// <summary>
        /// Requires InitializeImage to have created both effects. The timeline is reset so each
        /// call plays from its start and hides itself on completion, while the lens glow object is
        /// left active.
        /// </summary>
        public void PlayTurnEffect()
        {
            turnLensEffect.gameObject.SetActive(true);
            turnLensEffect.Play();

            turnEffectTimeline.gameObject.SetActive(true);
            turnEffectTimeline.Reset();
            turnEffectTimeline.SetOnComplete(() => {
                turnEffectTimeline.gameObject.SetActive(false);
            });
            turnEffectTimeline.Play();
        }

        /// <summary>
        /// Inspector buttons that trigger each presentation by hand.
        /// </summary>
        [Button("Play TurnEffect", ButtonSizes.Medium)]
        private void PlayTurnEffectDebug()
        {
            PlayTurnEffect();
        }

        [Button("Play Damaged", ButtonSizes.Medium)]
        private void PlayDamagedDebug()
        {
            PlayDamaged();
        }

        [Button("Play Appearance", ButtonSizes.Medium)]
        private void PlayAppearanceDebug()
        {
            PlayAppearance();
        }

        [Button("Play Disappearance", ButtonSizes.Medium)]
        private void PlayDisappearanceDebug()
        {
            PlayDisappearance();
        }

        [Button("Play Break", ButtonSizes.Medium)]
        private void PlayBreakDebug()
        {
            // Every press spawns a new break effect before playing it.
            InitiailzeImageBreakEffect();
            PlayBreak();
        }
    }
}
