/*
 * Drives the duel battlefield's presentation. It owns the slot list, the character, notice,
 * leader, card stack and library objects, and it reacts to presentation messages through its
 * handler methods. Initialize must run first: it loads the prefabs and fills the slots list and
 * the per-player dictionaries that every handler later reads. Most handlers find their slot with a
 * linear scan, either by the character's card id or by slot enum, and then change that slot's
 * visuals. Tweens and sequences are added to Holder. IsSpikeBroken is set by ShowSlots and passed
 * to every slot resource call, so the slot-cut state affects how resources are drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Melvezo;
using DG.Tweening;
using Card = EvtaRel.Card;
using DOTween = DG.Tweening.DOTween;
using Image = UnityEngine.UI.Image;
using RectTransform = UnityEngine.RectTransform;
using Transform = UnityEngine.Transform;
using Canvas = UnityEngine.Canvas;
using CanvasGroup = UnityEngine.CanvasGroup;
using Sprite = UnityEngine.Sprite;
using Vector2 = UnityEngine.Vector2;
using CardData = EvtaRel.Data.CardData;
using CommonTools = ZenviRen.CommonTools;
using Debug = UnityEngine.Debug;
using DirectorTool = ZenviRen.CommonTools.DirectorTool;
using DOTweenEx = IxmeZa.DOTweenEx;
using GameObjectExtMethod = Melvezo.GameObjectExtMethod;
using SortingGroup = UnityEngine.Rendering.SortingGroup;
using DOVirtualEx = IxmeZa.DOVirtualEx;
using Object = UnityEngine.Object;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// 전장을 표현합니다. <br/>
    /// 슬롯, 캐릭터 배치 등을 관리합니다.
    /// </summary>
    public partial class BattlefieldModule : Melvezo.Module
    {
        #region Subclass·Delegate·Event
        /// <summary>
        /// 슬롯 위에 있는 캐릭터만 유지하고 나머지 다 숨깁니다.
        /// <br/> 미션 연출 때 사용하는 메시지입니다.
        /// </summary>
        public class HideCharactersExceptMessage : PresentationMessageBase
        {
            /// <summary>
            /// Card ids to keep visible. The hide handler checks each occupied slot's character id
            /// against this list; any character not listed is hidden along with its slot.
            /// </summary>
            public List<int> ExceptList;
        }
        /// <summary>
        /// 모든 캐릭터를 표시합니다.
        /// <br/> 미션 연출이 끝나면 전장을 다시 표시하기 위해 사용하는 메시지입니다.
        /// </summary>
        public class ShowCharactersMessage : PresentationMessageBase
        {
            // No Parameter
        }
        /// <summary>
        /// 자원 쓸어버리기 프레젠테이션을 재생하는 메세지입니다.
        /// </summary>
        public class SweepMessage : PresentationMessageBase
        {
            /// <summary>
            /// Compared with MyPlayerNo to tell the slot radar whether the sweep belongs to the
            /// local player.
            /// </summary>
            public PlayerNo PlayerNo;
            /// <summary>
            /// 슬롯 이펙트를 재생시킬 슬롯의 슬롯이넘
            /// </summary>
            public SlotEnum SlotEnum;
            /// <summary>
            /// 슬롯이펙트에 표시될 자원 숫자
            /// </summary>
            public int ResourceCount;
        }
        /// <summary>
        /// 슬롯 자원을 설정하는 연출입니다.
        /// </summary>
        public class SetResourceMessage : PresentationMessageBase
        {
            /// <summary>
            /// 슬롯에 표시될 자원의 개수
            /// </summary>
            public int Resource;
            /// <summary>
            /// The target slot is passed as an object rather than by enum. The handler ignores the
            /// message entirely when Resource is zero or negative.
            /// </summary>
            public Slot Slot;
        }
        #endregion

        #region Property
        /// <summary>
        /// Root of the battlefield hierarchy. Lookups for the card stacks, the "Slots" root and the
        /// leader target paths all start from here.
        /// </summary>
        [SceneObject("Battlefield")]
        private Transform transform;
        /// <summary>
        /// Parent for the one-shot slot-cut effect and the looping SlotEffect created while the
        /// slots are hidden.
        /// </summary>
        [SceneObject("Battlefield/SlotLayer")]
        private Transform slotLayer;
        /// <summary>
        /// Parent under which characters, notices and the noise effect are instantiated or spawned.
        /// </summary>
        [SceneObject("Battlefield/CharacterLayer")]
        private Transform characterLayer;

        /// <summary>
        /// Component on the same "Battlefield" object as the transform field. It is initialized
        /// with the local player number and searched for the table god-ray child.
        /// </summary>
        [SceneObject("Battlefield")]
        private Battlefield battlefield;
        /// <summary>
        /// Loaded once in Initialize and cloned by CreateCharacter for every recruited character.
        /// </summary>
        private Character characterPrefab;
        /// <summary>
        /// Loaded once in Initialize and cloned the first time a slot receives a notice update.
        /// </summary>
        private Notice noticePrefab;
        /// <summary>
        /// Filled in hierarchy order by InitializeSlots, so list position equals slot index.
        /// GetSlotBySlotIndex, GetRelativeSlot, ForEachSlot and ForEachCharacter all index into it
        /// directly.
        /// </summary>
        private List<Slot> slots;
        public List<Slot> Slots => slots;
        /// <summary>
        /// One library per player. Each is found under that player's card stack, so it can only be
        /// filled after the card stacks are.
        /// </summary>
        private readonly EnumDictionary<PlayerNo, Library> libraries = new EnumDictionary<PlayerNo, Library>();
        /// <summary>
        /// Looping slot-cut effect shown while the slots are hidden. It is created by ShowSlots or
        /// by the game-start handler, and destroyed by the spike hide and game-start handlers
        /// before they change slot visibility.
        /// </summary>
        private UnityEngine.GameObject SlotEffect;
        /// <summary>
        /// Pooled noise effect placed at the centre slot. Only the hide-noise handler returns it to
        /// the pool.
        /// </summary>
        private UnityEngine.GameObject lokiEffect;

        /// <summary>
        /// Cached on the first read of the Duel property. CheckSlotFromCardIdNull reads this field
        /// directly rather than through Duel.
        /// </summary>
        private DuelModule duelModule;
        /// <summary>
        /// Card stack roots per player, found by the child names "MyCardstack" and
        /// "OpponentCardstack".
        /// </summary>
        private EnumDictionary<PlayerNo, Transform> cardstacks = new EnumDictionary<PlayerNo, Transform>();
        /// <summary>
        /// One transform per battlefield column for each player. GetSlotEnumPosition indexes it by
        /// the attacking slot's column when the target is a leader.
        /// </summary>
        private EnumDictionary<PlayerNo, Transform[]> leaderTargets;

        [SceneObject("Battlefield/MyLeader")]
        public Leader MyLeader { get; private set; }
        [SceneObject("Battlefield/OpponentLeader")]
        public Leader OpponentLeader { get; private set; }

        /// <summary>
        /// Set once in Initialize. Throughout the class it decides which leader, library and back
        /// state belong to the local side.
        /// </summary>
        public PlayerNo MyPlayerNo { get; private set; }
        public PlayerNo OpponentPlayerNo { get; private set; }

        /// <summary>
        /// Both library shortcuts depend on MyPlayerNo and OpponentPlayerNo having been set in
        /// Initialize.
        /// </summary>
        public Library MyLibrary => libraries[MyPlayerNo];
        public Library OpponentLibrary => libraries[OpponentPlayerNo];

        // other modules
        private EvtaRel.Duel.Duel Duel
        {
            // Resolves DuelModule lazily on the first access and reuses it afterwards; each read
            // returns that module's current Duel.
            get
            {
                if (duelModule == null)
                {
                    duelModule = Melvezo.GameSystem.FindModule<DuelModule>();
                }

                return duelModule.Duel;
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Order matters here. The card stacks must exist before InitializeLibraries searches under
        /// them. Leaders and slots rely on the player numbers assigned in the first two lines.
        /// </summary>
        public void Initialize(PlayerNo myPlayerNo, PlayerNo opponentPlayerNo, Card myLeaderCard, Card opponentLeaderCard)
        {
            MyPlayerNo = myPlayerNo;
            OpponentPlayerNo = opponentPlayerNo;

            // Both prefabs are loaded from bundle resources by fixed path and kept for later
            // instantiation.
            characterPrefab = IxmeZa.BundleResources.Load<Character>("Prefabs/UI/Character");
            noticePrefab = IxmeZa.BundleResources.Load<Notice>("Prefabs/UI/NoticeCount(Temp)");
            // The battlefield component is told which side is local before any slot or leader is
            // set up.
            this.battlefield.Initialize(MyPlayerNo);
            InitializeLeaders(myLeaderCard, opponentLeaderCard);
            InitializeCardstacks();
            InitializeSlots();
            InitializeLeaderTargets();

            InitializeLibraries();
            InitializeDetailedOptions();
        }

        /// <summary>
        /// 리더들을 초기화합니다.
        /// </summary>
        private void InitializeLeaders(Card myLeaderCard, Card opponentLeaderCard)
        {
            // Leaders start with an empty description; ChangeBattlefieldLeader can later supply a
            // translated one.
            MyLeader.Initialize(MyPlayerNo, myLeaderCard, string.Empty);
            OpponentLeader.Initialize(OpponentPlayerNo, opponentLeaderCard, string.Empty);
        }

        /// <summary>
        /// 카드스택들을 초기화합니다.
        /// <br/> 플레이어와 상대편의 서로 다른 카드스택을 초기화합니다.
        /// </summary>
        private void InitializeCardstacks()
        {
            // Both lookups go by child name under the battlefield root and are stored as
            // RectTransforms.
            cardstacks[MyPlayerNo] = transform.FindChildByName<RectTransform>("MyCardstack");
            cardstacks[OpponentPlayerNo] = transform.FindChildByName<RectTransform>("OpponentCardstack");
        }

        /// <summary>
        /// 슬롯 배치를 초기화합니다.
        /// </summary>
        /// <remarks>
        /// 슬롯의 Index는 하위 슬롯 순서대로 0,1,2...순으로 증가합니다.
        /// </remarks>
        private void InitializeSlots()
        {
            // The slot order comes from the hierarchy beneath this "Slots" child.
            var slotRoot = transform.FindChildByName<RectTransform>("Slots");

            slots = new List<Slot>();
            var slotIndex = 0;
            // GetComponentsInChildren without the include-inactive flag returns only active slots,
            // in depth-first hierarchy order; that order becomes each slot's index.
            var slotComponents = slotRoot.GetComponentsInChildren<Slot>();
            for (var i = 0; i < slotComponents.Length; i++)
            {
                var slot = slotComponents[i];
                
                // slotIndex always equals i, so each slot's index matches its position in the
                // slots list.
                slot.Initialize(slotIndex, MyPlayerNo);
                slots.Add(slot);

                slotIndex++;
            }
        }

        /// <summary>
        /// 리더 타겟들을 초기화합니다.
        /// </summary>
        private void InitializeLeaderTargets()
        {
            // 플레이어는 열마다 하나의 타겟을 가집니다.
            for (var i = 0; i < EvtaRel.Duel.Battlefield.Column; i++)
            {
                // Child i of "MyLeaderTargets" is the local player's target for column i; the
                // opponent's targets follow the same layout under "OpponentLeaderTargets".
                var myLeaderTarget = transform.FindChildByPath<RectTransform>("SlotLayer/MyLeaderTargets").GetChild(i);
                leaderTargets[MyPlayerNo][i] = myLeaderTarget;

                var opponentLeaderTarget = transform.FindChildByPath<RectTransform>("SlotLayer/OpponentLeaderTargets").GetChild(i);
                leaderTargets[OpponentPlayerNo][i] = opponentLeaderTarget;
            }
        }

        /// <summary>
        /// 라이브러리들을 초기화합니다.
        /// <br/> 라이브러리는 카드스택의 하위 요소입니다.
        /// </summary>
        private void InitializeLibraries()
        {
            // Each library is found by the name "Library" under its player's card stack and then
            // initialized with that player's number.
            libraries[MyPlayerNo] = cardstacks[MyPlayerNo].FindChildByName<Library>("Library");
            libraries[MyPlayerNo].Initialize(MyPlayerNo);
            libraries[OpponentPlayerNo] = cardstacks[OpponentPlayerNo].FindChildByName<Library>("Library");
            libraries[OpponentPlayerNo].Initialize(OpponentPlayerNo);
        }

        /// <summary>
        /// 상세 옵션 초기화
        /// </summary>
        private void InitializeDetailedOptions()
        {
            // 그래픽 셋팅의 카메라 블룸 옵션 기본값은 'false'
            if (!GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.CameraBloom).GetValueBool())
                GraphicsConfig.SetConfigValue(GraphicsConfigModule.ConfigType.CameraBloom, false.ToString());
        }
        #endregion

        /// <summary>
        /// 라이브러리에 카드를 배치합니다.
        /// </summary>
        /// <param name="playerNo"></param>
        /// <param name="count"></param>
        public void AddLibraryCards(PlayerNo playerNo, int count)
        {
            // Adding cards is delegated to the player's library; count is passed through
            // unchanged.
            libraries[playerNo].AddLibraryCards(count);
        }

        /// <summary>
        /// 지정한 플레이어의 카드스택 중 가장 상단의 트랜스폼을 반환합니다.
        /// </summary>
        public Transform GetTopLibraryCard(PlayerNo playerNo)
        {
            // Whatever the library reports as its top transform is returned; this method adds no
            // checks of its own.
            var library = libraries[playerNo];
            return library.GetTopTransform();
        }

        #region Leader
        /// <summary>
        /// 전장에 리더를 표시합니다.
        /// </summary>
        /// <remarks>
        /// 게임 진행 중에는 필요시에만 표시합니다.
        /// </remarks>
        public void ShowLeader(bool isOpponent, bool isDirect)
        {
            // The leader object is activated before either appearance path runs.
            var leader = isOpponent ? OpponentLeader : MyLeader;
            leader.SetActive(true);
            // A direct appearance skips the animated entrance and returns straight away.
            if(isDirect)
            {
                leader.DirectAppearance();
                return;
            }
            leader.PlayAppearance();
        }

        /// <summary>
        /// 전장에 표시된 리더를 숨깁니다.
        /// </summary>
        public void HideLeader(bool isOpponent)
        {
            var leader = isOpponent ? OpponentLeader : MyLeader;
            // Only the disappearance is played here; this method does not deactivate the leader.
            leader.PlayDisappearance();
        }

        /// <summary>
        /// Swaps the leader shown on one side for a card created from leaderName. The idle
        /// animation is stopped before reinitializing, and the leader keeps its existing PlayerNo.
        /// </summary>
        public void ChangeBattlefieldLeader(bool isOpponent, string leaderName, string leaderDesc = "")
        {
            var targetLeader = isOpponent ? OpponentLeader : MyLeader;
            var data = CardDataRepository.CreateCard(leaderName);
            targetLeader.StopIdleAnimation();
            targetLeader.Initialize(targetLeader.PlayerNo, data, leaderDesc);
        }
        #endregion

        /// <summary>
        /// 기준 플레이어 입장에서 반대편의 리더를 반환합니다.
        /// </summary>
        public Leader GetRelativeOpponentLeader(PlayerNo basePlayerNo)
        {
            // Returns the leader facing basePlayerNo. A base equal to the local player yields
            // OpponentLeader; any other base yields MyLeader.
            return MyPlayerNo != basePlayerNo ? MyLeader : OpponentLeader;
        }

        #region CharacterHandle
        /// <summary>
        /// 캐릭터를 생성합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.RecruitCharacterMessage msg)
        {
            // Recruitment is forwarded unchanged to CreateCharacter, which does nothing if the
            // slot is already occupied.
            CreateCharacter(msg.SlotEnum, msg.CardToRecruit, msg.Hp, msg.PresentationData, msg.PlaySound);
        }

        /// <summary>
        /// 캐릭터의 소유 슬롯정보를 변경합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SetCharacterControllerMessage msg)
        {
            // The slot is found by the card id of the character on it, and its background is
            // redrawn for the new controller without a match highlight.
            var slot = GetSlot(msg.CardID);
            var isMine = MyPlayerNo == msg.NewController;
            slot.DetermineBackState(msg.NewController, isMine, false);
        }

        /// <summary>
        /// 캐릭터를 제거합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.RemoveCharacterMessage msg)
        {
            // PlayPresentation selects whether the removal animation plays; the slot's background
            // is reset either way.
            RemoveCharacter(msg.CardID, msg.SlotEnum, msg.PlayPresentation);
        }

        /// <summary>
        /// 캐릭터를 지정 위치로 이동시킵니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.MoveCharacterMessage msg)
        {
            // A null MoveAction in the message falls back to DefaultMoveAction inside
            // MoveCharacter.
            MoveCharacter(msg.CardID, msg.StartSlotEnum, msg.TargetSlotEnum, msg.MoveAction);
        }

        /// <summary>
        /// 캐릭터를 지정 위치로 이동시킵니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SwapCharacterMessage msg)
        {
            SwapCharacter(msg.CardID, msg.EndCardId, msg.StartSlotEnum, msg.EndSlotEnum);
        }

        /// <summary>
        /// 캐릭터 이동을 발동원과 타이밍을 고려해 재생합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SwapCharacterTriggerMessage msg)
        {
            // SourceName and TriggerType let GetSwapAction pick a trigger-specific tween instead
            // of the default swap.
            SwapCharacter(msg.CardID, msg.EndCardId, msg.StartSlotEnum, msg.EndSlotEnum, msg.SourceName, msg.TriggerType);
        }

        /// <summary>
        /// 캐릭터의 생명력을 설정합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SetCharacterHpMessage msg)
        {
            // The HP, max-HP and attack handlers below share one rule: they are ignored when the
            // card id has no character on any slot.
            SetCharacterHP(msg.CardID, msg.Hp);
        }

        /// <summary>
        /// 캐릭터의 최대 생명력을 설정합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SetCharacterHpMaxMessage msg)
        {
            SetCharacterHPMax(msg.CardID, msg.Hp);
        }

        /// <summary>
        /// 캐릭터의 공격력을 설정합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SetCharacterAttackMessage msg)
        {
            SetCharacterATK(msg.CardID, msg.Attack);
        }

        /// <summary>
        /// 캐릭터 그라디언트를 설정합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SetCharacterGradientMessage msg)
        {
            // Turns one gradient type on or off; nothing happens when the card is not on the
            // battlefield.
            var slot = GetSlot(msg.CardID);
            if (slot != null)
            {
                var character = slot.Character;

                if (msg.IsTurnOn)
                    character.Gradient.TurnOn(msg.GradientType);
                else
                    character.Gradient.TurnOff(msg.GradientType);
            }
        }

        /// <summary>
        /// 고환류 카드 사용되지 못했을 때 발생하는 프리젠테이션
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.PlayExhaustedPresentationMessage msg)
        {
            // Two delayed steps run at times read from the trigger's timing table: a scan effect
            // at "ScanStartTime" and a debuff effect at "DebuffStartTime". Both are added to
            // Holder.
            var slot = GetSlot(msg.CardID);
            if (slot == null)
                return;
            if (slot.Character == null)
                return;

            var target = slot.Character;
            // The key "ScanStartTime" must exist in TriggerTiming, or the dictionary lookup fails
            // when this message is handled.
            Holder.Add(DOVirtualEx.DelayedCallFix(msg.Trigger.TriggerTiming["ScanStartTime"], () =>
            {
                if (msg.IsTurnOn)
                {
                    // Turning on spawns the scan timeline on the figure image. It is renamed below
                    // so that a later turn-off message can find it by that name.
                    var effect = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_Drained_Scan", target.FigureImageTransform, null);

                    effect.gameObject.name = "ExhaustPresentationTimeline";
                    var texTarget = effect.GetComponent<MainTextureTargetContainer>();
                    // The card's billboard sprite is applied only when the effect carries a
                    // texture target component.
                    if(texTarget != null)
                        texTarget.Apply(AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(target.Card.Name, "billboard"));
                    // The effect is tinted with the "Blue" colour option.
                    ColorSelector.Set(effect.gameObject, "Blue");
                }
                else
                {
                    // Turning off reuses the scan timeline created when the effect was turned on;
                    // its timeline object is deactivated and then played again.
                    var directorHelper = target.transform.FindChildByName<PlayableDirectorHelper>("ExhaustPresentationTimeline");
                    if (directorHelper != null)
                    {
                        directorHelper.SetActiveTimelineObject(false);
                        directorHelper.Play();
                    }
                }
            }, false));
            Holder.Add(DOVirtualEx.DelayedCallFix(msg.Trigger.TriggerTiming["DebuffStartTime"], () =>
            {
                // The debuff effect is chosen by direction, with a recovery effect used when
                // turning off; msg.IsTurnOn is also passed to the effect tool.
                string resourcePath = msg.IsTurnOn ? "Prefabs/FX/Fx_Duel_Debuff" : "Prefabs/FX/Fx_Duel_DebuffRecovery";
                var effect = CommonTools.EffectTool.PlayOnce(resourcePath, target.FigureImageTransform, true, null, null, msg.IsTurnOn);

                ColorSelector.Set(effect, "Blue");
            }, false));
        }

        /// <summary>
        /// 캐릭터에 대미지를 입힙니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.HitCharacterMessage msg)
        {
            HitCharacter(msg.CardID, msg.Damage, msg.PresentationData);
        }

        /// <summary>
        /// 파괴의 일격 연출 쿼리
        /// </summary>
        [Melvezo.Handler]
        private bool OnQuery(ZenviRen.Presentation.FinalBlowQuery query)
        {
            // The leader on the other side from query.Player is the one that breaks. The query
            // answers false when that leader is inactive in the hierarchy or is already playing
            // its break. Duration is only filled in when the answer is true.
            Leader leader = query.Player != MyPlayerNo ? MyLeader : OpponentLeader;
            // 리더의 이미지 브레이크 초기화
            leader.InitiailzeImageBreakEffect();

            // The break effect is initialized before this check, so it is reset even when the
            // query answers false.
            if (leader.gameObject.activeInHierarchy == false
                || leader.IsPlayingBreakEffect() == true)
            {
                return false;
            }

            // 리더의 파괴의 일격 연출 길이
            query.Duration = leader.GetBreakEffectDuration();
            return true;
        }

        /// <summary>
        /// 파괴의 일격을 재생합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.ShowFinalBlowMessage msg)
        {
            // Picks the same leader as the query above: the one not belonging to msg.Player.
            var leader = msg.Player == MyPlayerNo ? OpponentLeader : MyLeader;
            leader.PlayBreak();
        }

        /// <summary>
        /// 캐릭터 상단의 정보창을 표시합니다.
        /// <br/> 보너스량 등의 정보가 표시됩니다. 이전에 표시중이던 정보창을 덮어씌웁니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.ShowCharacterFloatingMessage msg)
        {
            // Unknown card ids are ignored. The bonus display replaces whatever the character
            // showed before.
            var slot = GetSlot(msg.CardID);
            if (slot == null)
                return;
            var character = slot.Character;

            character.ShowSynergyBonus(msg.PowerBonus, msg.LifeBonus);
        }
        #endregion

        #region SlotHandle
        /// <summary>
        /// 슬롯의 점유자를 확인하고 배경 상태를 갱신합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(Slot.UpdateBackStateMessage msg)
        {
            // Slot enum lookup. MoveCharacter dispatches this message for both its old and its new
            // slot when its move sequence starts.
            var slot = GetSlot(msg.SlotEnum);
            slot.DetermineBackState(msg.PlayerNo, msg.IsMine, msg.IsMatched);
        }
        #endregion

        #region BattlefieldHandle
        /// <summary>
        /// 예외에 해당하지 않는 캐릭터를 숨깁니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(HideCharactersExceptMessage msg)
        {
            // Notices are hidden on every slot. Empty slots are hidden outright. An occupied slot
            // stays visible only when its character's card id is in ExceptList.
            ForEachSlot(slot =>
            {
                if (slot.Notice != null)
                    slot.Notice.gameObject.SetActive(false);
                
                if (slot.Character == null)
                {
                    slot.gameObject.SetActive(false);
                    return;
                }
                else if (!msg.ExceptList.Contains(slot.Character.Card.CardId))
                {
                    slot.Character.gameObject.SetActive(false); 
                    slot.gameObject.SetActive(false); 
                }
            });

            // Both card stacks are hidden together with the slots; the show handler below turns
            // them back on.
            cardstacks[MyPlayerNo].gameObject.SetActive(false);
            cardstacks[OpponentPlayerNo].gameObject.SetActive(false);
        }

        /// <summary>
        /// 모든 캐릭터를 표시합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ShowCharactersMessage msg)
        {
            // Reverses the hide handler unconditionally: every slot, character, notice and both
            // card stacks are activated again.
            ForEachSlot(slot =>
            {
                slot.gameObject.SetActive(true);

                if (slot.Character != null)
                    slot.Character.gameObject.SetActive(true);

                if (slot.Notice != null)
                    slot.Notice.gameObject.SetActive(true);
            });
            cardstacks[MyPlayerNo].gameObject.SetActive(true);
            cardstacks[OpponentPlayerNo].gameObject.SetActive(true);
        }

        /// <summary>
        /// 전장을 쓸어내는 연출 재생
        /// </summary>
        /// <param name="msg">쓸기 연출에 필요한 정보</param>
        [Melvezo.Handler]
        private void OnHandle(SweepMessage msg)
        {
            // The radar shows the resource count, drawn for the local side when msg.PlayerNo is
            // the local player.
            var slot = GetSlot(msg.SlotEnum);
            int resourceValue = msg.ResourceCount;
            slot.ShowRadar(msg.PlayerNo == MyPlayerNo, resourceValue);
        }

        /// <summary>
        /// 슬롯의 카드 자원을 조정합니다. 수치가 0 이하면 무시합니다.
        /// </summary>
        /// <param name="msg">소지해야할 자원의 개수</param>
        [Melvezo.Handler]
        private void OnHandle(SetResourceMessage msg)
        {
            var resource = msg.Resource;
            // Zero or negative counts are ignored, so this message cannot clear a slot's
            // resources; the cube shard handler performs removal instead.
            if (resource <= 0)
                return;

            // The current spike state is passed so the slot can draw resources for either the cut
            // or the normal layout.
            msg.Slot.SetResources(resource, IsSpikeBroken);
        }
        #endregion

        #region NoticeHandle

        /// <summary>
        /// 노티 갱신
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.NoticeUpdateMessage msg)
        {
            // The first update for a slot creates its notice, places it at the slot's world
            // position with no rotation, and links it. Later updates only change the count.
            var slot = GetSlot(msg.SlotEnum);
            var notice = slot.Notice;
            if (notice == null)
            {
                notice = Object.Instantiate(noticePrefab, characterLayer);

                notice.transform.localRotation = Quaternion.identity;
                notice.transform.position = slot.transform.position;
                notice.SetupNotice(msg.playerNo, msg.Card, slot, msg.IsETB);
                notice.UpdateCount(msg.NoticeCount);

                // Linking ties the notice to the slot so that slot.Notice returns it on later
                // updates.
                Slot.Link(slot, notice);
                return;
            }

            // A count of zero unlinks the notice but still updates its count. For example, counts
            // 3 then 0 create the notice showing 3, then detach it and show 0.
            if (msg.NoticeCount == 0)
                Slot.Unlink(slot, notice);
            notice.UpdateCount(msg.NoticeCount);
        }
        #endregion // NoticeHandle

        #region MissionHandle
        /// <summary>
        /// 슬롯 고정 메시지 핸들
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.UpdateSlotLockMessage msg)
        {
            // Lock state is shown by marking the slot broken for the local player; unlocking
            // clears that mark.
            var slot = GetSlot(msg.SlotEnum);
            if (msg.IsLocked)
            {
                slot.SetBroken(MyPlayerNo, true);
                return;
            }
            slot.SetBroken(MyPlayerNo, false);
        }
        #endregion //MissionHandle

        #region CosmicCubeHandle
        /// <summary>
        /// 전장 코스믹 큐브 생성 소멸 처리
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.DropCosmicCubeMessage msg)
        {
            var slot = GetSlot(msg.SlotEnum);

            // Each cube state maps to one slot resource call, and every call is given the current
            // IsSpikeBroken.
            switch (msg.State)
            {
                case DropCosmicCube.CubeState.Dropped:
                {
                    // A dropped cube is drawn here only when CreateImmediately is set or the duel
                    // is a campaign stage; otherwise this handler shows nothing for the drop.
                    if (msg.CreateImmediately || Duel.DuelType == EvtaRel.Duel.DuelParameter.DuelType.CampaignStage)
                        slot.SetResources(msg.ShardCount, IsSpikeBroken);
                    
                }break;
                case DropCosmicCube.CubeState.Consumed:
                {
                    slot.ConsumeResources(IsSpikeBroken);
                }break;
                case DropCosmicCube.CubeState.Destroyed:
                {
                    slot.DestroyResources(IsSpikeBroken);
                }break;
                case DropCosmicCube.CubeState.Moved:
                {
                    slot.RemoveResources(IsSpikeBroken);
                }break;
            }
            
        }
        /// <summary>
        /// 전장 드롭 코스믹 큐브 연출 
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SetCosmicCubeShardCountMessage msg)
        {
            // The shard count is applied first. A count of zero or below then removes the
            // resources, so for example 0 sets an empty count and clears the slot.
            var slot = GetSlot(msg.SlotEnum);
            slot.SetResources(msg.shardCount, IsSpikeBroken);
            if (msg.shardCount <= 0)
            {
                slot.RemoveResources(IsSpikeBroken);
            }
        }
        #endregion

        #region LootHandle
        /// <summary>
        /// 슬롯에 아이템 드롭 처리
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.DropLootMessage msg)
        {
            // Loot id and item count are handed to the slot unchanged; the consume handler below
            // removes them the same way.
            var slot = GetSlot(msg.SlotEnum);
            slot.SetLoot(msg.LootId, msg.ItemCount);
        }

        /// <summary>
        /// 슬롯의 아이템 소비 처리
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.ConsumeLootMessage msg)
        {
            var slot = GetSlot(msg.SlotEnum);
            slot.RemoveLoot(msg.LootId, msg.ItemCount);
        }

        /// <summary>
        /// 슬롯에서 조각을 리더에게 전달한다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.FireLootToLeaderMessage msg)
        {
            // This local is DuelSceneMainModule, not the DuelModule cached in the field; it is
            // used only for its front-layer canvas.
            var duelModule = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();

            // canvas
            Canvas launchCanvas = duelModule.FrontLayersTransform.GetComponent<Canvas>();

            // 슬롯에서 시작
            var slot = GetSlot(msg.SlotEnum);

            // 목표 좌표 리더
            Vector3 toPosition;
            // The shard flies to whichever leader's PlayerNo matches the message; any other player
            // number sends it to the opponent leader.
            if (msg.PlayerNo == MyLeader.PlayerNo)
            {
                toPosition = MyLeader.transform.position;
            }
            else
            {
                toPosition = OpponentLeader.transform.position;
            }

            // 퍼티클
            var obj = ProjectileFactory.CreateProjectile(ProjectileType.OnScreen, "Prefabs/FX/Fx_Duel_Happyholiday_Piece", null);

            // 발사
            var projectile = (OnScreenProjectile)obj;
            // The projectile is launched on the front canvas from the slot's world position, with
            // a random boolean from a coin toss as the last argument.
            projectile.Fire(launchCanvas, slot.transform.position, toPosition, null, Melvezo.RandomEx.CoinToss());
        }
        
        #endregion // LootHandle

        /// <summary>
        /// 징집 범위 표시 여부를 캐릭터 또는 노티스에 설정합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SetRecruitOptionMessage msg)
        {
            // isCharacter decides whether the option goes to the slot's character or to its
            // notice. A missing target is silently skipped.
            var slot = GetSlot(msg.EnumSlot);
            if (msg.isCharacter)
            {
                if (slot.Character == null)
                    return;
                slot.Character.Option = msg.Option;
            }
            else
            {
                if (slot.Notice == null)
                    return;
                slot.Notice.Option = msg.Option;
            }
        }

        /// <summary>
        /// 리더를 변경합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.ChangeLeaderMessage msg)
        {
            // A null translation falls back to an empty description.
            var leaderDesc = LocalizationDataRepository.TranslateText(msg.LeaderDescKey) ?? string.Empty;
            ChangeBattlefieldLeader(msg.IsOpponent, msg.LeaderName, leaderDesc);

            // Only special-mission duels store the message in the scene parameter. The cast
            // assumes that duel type always carries a SpecialMissionDuelSceneParameter.
            if (Duel.DuelType != EvtaRel.Duel.DuelParameter.DuelType.SpecialMission)
                return;

            var mainModule = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
            var parameter = mainModule.DuelSceneParameter as SpecialMissionDuelSceneParameter;
            parameter.ChangeLeaderMessage = msg;
        }

        /// <summary>
        /// 리더 등장 연출을 재생합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SpawnLeaderMessage msg)
        {
            // msg.PlayerNo picks which leader plays its spawn animation.
            var leader = msg.PlayerNo == MyPlayerNo ? MyLeader : OpponentLeader;
            leader.PlaySpawn();
        }

        /// <summary>
        /// 슬롯의 배경 이펙트를 표시합니다 (ex) 얼음 슬롯)
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.SetSlotEffectMessage msg)
        {
            // Only Flame and Ice have an effect path. Any other floor effect leaves the path null,
            // but the existing slot timelines are still replayed.
            string effectPath = null;
            switch(msg.FloorEffect)
            {
                case EvtaRel.Duel.SlotFloorEffect.Flame:
                    effectPath = "Prefabs/FX/Fx_Duel_ETC_FireSlot";
                    break;

                case EvtaRel.Duel.SlotFloorEffect.Ice:
                    effectPath = "Prefabs/FX/Fx_Duel_ETC_IceSlot";
                    break;
            }

            // 대상 슬롯들에 이펙트 재생
            foreach(var targetSlotEnum in msg.TargetSlots)
            {
                var slot = GetSlot(targetSlotEnum);
                // Looks for an earlier floor effect that was renamed to "SlotEffect" and replays
                // it before any new effect is spawned.
                var timelineHelper = slot.transform.FindChildByName<PlayableDirectorHelper>("SlotEffect");
                if (timelineHelper != null)
                {
                    timelineHelper.Play();
                }

                // With no path for this floor type, the slot only replays its existing timeline.
                if(effectPath.IsNullOrEmpty())
                    continue;

                // The setup callback only changes Flame effects. Four named fire parts are all
                // turned by the same random Z angle from 0 to 359, so each slot's fire looks
                // different.
                var effect = DirectorTool.PlayOnce(effectPath, slot.transform, (eff) =>
                {
                    if (msg.FloorEffect != EvtaRel.Duel.SlotFloorEffect.Flame)
                        return;

                    var rotation = new Vector3(0f, 0f, new System.Random().Next(0, 360));
                    GameObjectExtMethod.FindChildByName(eff, "Fx_Fire_Ground").transform.Rotate(rotation);
                    GameObjectExtMethod.FindChildByName(eff, "Fx_Fire_Ground_Loop").transform.Rotate(rotation);
                    GameObjectExtMethod.FindChildByName(eff, "Fx_Fire_Ground_End").transform.Rotate(rotation);
                    GameObjectExtMethod.FindChildByName(eff, "Fire_Rot").transform.Rotate(rotation);
                }, null, true);
                // Renamed so the lookup above finds it the next time a floor effect targets this
                // slot.
                effect.gameObject.name = "SlotEffect";
                effect.Play();
            }
        }

        [Melvezo.Handler]
        private void OnHandle(SetBillboardEffectMessage msg)
        {
            // A slot without a character only logs an error, and no effect plays.
            var slot = GetSlot(msg.SlotEnum);
            if (slot.Character == null)
            {
                Debug.LogError("SetBillboardEffect - 지정된 슬롯에 캐릭터가 없습니다.");
                return;
            }
            // Any existing "BillboardEffect" under the billboard is replayed first, so "Normal"
            // only replays and adds nothing new.
            var effectHelper = slot.Character.BillboardTransform.FindChildByName<PlayableDirectorHelper>("BillboardEffect");
            if (effectHelper != null)
            {
                effectHelper.Play();
            }

            switch (msg.EffectName)
            {
                case "Normal":
                {
                }
                break;
                case "Ice":
                {
                    var effectParam = IxmeZa.BundleResources.Load<PlayableDirectorHelper>("Prefabs/FX/Fx_Duel_ETC_IceBillboard_Front");
                    var effect = Object.Instantiate(effectParam, slot.Character.BillboardTransform);

                    // 카드 아트 적용
                    var cardName = slot.Character.Card.Name;
                    var cardBillboard = effect.transform.FindChildByName<Image>("Image_Mask");
                    cardBillboard.sprite = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard");

                    effect.gameObject.name = "BillboardEffect";
                    // Instantiate places the effect as the last child; moving it back one index
                    // puts it in front of the sibling that was previously last.
                    effect.transform.SetSiblingIndex(effect.transform.GetSiblingIndex() - 1);
                    // The instance destroys itself when its timeline completes, so repeated
                    // messages do not pile up effects.
                    effect.SetOnComplete(() => 
                    { 
                        Object.Destroy(effect.gameObject);   
                    });
                    effect.Play();
                }
                break;
                case "Mask":
                {
                    var effectParam = IxmeZa.BundleResources.Load<PlayableDirectorHelper>("Prefabs/FX/Fx_Duel_FigureMask");
                    var effect = Object.Instantiate(effectParam, slot.Character.BillboardTransform);

                    // 카드 아트 적용
                    var cardName = slot.Character.Card.Name;
                    var cardBillboard = effect.transform.FindChildByName<Image>("ImageMask");
                    cardBillboard.sprite = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard");

                    effect.gameObject.name = "BillboardEffect";
                    effect.transform.SetSiblingIndex(effect.transform.GetSiblingIndex() - 1);
                    effect.SetOnComplete(() => 
                    { 
                        Object.Destroy(effect.gameObject);   
                    });
                    effect.Play();
                }
                break;
                default:
                    // Unknown effect names are logged with the name and otherwise ignored.
                    Debug.LogError(string.Format("해당하는 빌보드 이펙트 이름[{0}]이 없습니다. from SetBillboardEffect", msg.EffectName));
                break;
            }
        }

        #region SpikeCasting

        /// <summary>
        /// 슬롯을 흔든 뒤 슬롯을 숨기고 스파이크 이펙트를 출력합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.ShowSpikeBreakdownMessage msg)
        {
            // The sequence shakes every slot for one second (strength 1, vibrato 10, randomness
            // 90, with fade-out), waits one second, then hides all slots and starts the spike cut
            // effect through ShowSlots(true).
            var seq = DOTween.Sequence();

            DOTweenEx.AppendCallbackFix(seq, () =>
            {
                foreach (var slot in slots)
                {
                    slot.transform.DOShakePosition(1f, 1f, 10, 90, false, true);
                }
            });

            DOTweenEx.AppendIntervalFix(seq, 1f);

            DOTweenEx.AppendCallbackFix(seq, () =>
            {
                foreach (var slot in slots)
                {
                    slot.SetVisible(false);
                }
                ShowSlots(true);
            });
            Holder.Add(seq);
        }

        /// <summary>
        /// 슬롯에 출력되는 스파이크 이펙트를 숨기고 슬롯을 표시합니다.
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.HideSpikeBreakdownMessage msg)
        {
            // Destroys the looping cut effect if one exists, then shows the slots again and clears
            // IsSpikeBroken.
            if (SlotEffect != null)
            {
                CommonTools.EffectTool.Destroy(SlotEffect);
            }

            ShowSlots(false);
        }

        /// <summary>
        /// 게임 시작시 이펙트 유지 후 전장 보여줌
        /// </summary>
        [Melvezo.Handler]
        private void OnHandle(ZenviRen.Presentation.GetSpikeAndShowBattleFieldMessage msg)
        {
            // Used at game start. Any previous loop is destroyed, the slots are made visible, and
            // a separate looping effect is stored in SlotEffect so the hide handler can destroy it
            // later.
            if (SlotEffect != null)
            {
                CommonTools.EffectTool.Destroy(SlotEffect);
            }

            this.ShowSlots(false);
            SlotEffect = CommonTools.EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Slot_cut_roop_Sq01", null, false, null, null, false);
        }

        /// <summary>
        /// 로키 노이즈 이펙트를 중앙 슬롯 위치에 표시합니다.
        /// </summary>
        [Melvezo.Handler]
        private void ShowLokiNoisePresentation(ShowLokiNoiseToCenterMesage msg)
        {
            // Slot8 is the anchor slot. The effect takes that slot's local x and y but keeps its
            // own z.
            var slot = GetSlot(SlotEnum.Slot8);
            var slotPosition = slot.transform.localPosition;

            lokiEffect = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_Loki_Mission_Noise_ToLayer", characterLayer, null);
            lokiEffect.transform.localPosition = new Vector3(slotPosition.x, slotPosition.y, lokiEffect.transform.localPosition.z);
        }

        [Melvezo.Handler]
        private void HideLokiNoisePresentation(HideLokiNoiseToCenterMesage msg)
        {
            // Returns the effect to the pool only if one was spawned.
            if (lokiEffect != null)
            {
                EffectPrefabPool.Despawn(lokiEffect, true);
            }
        }

        /// <summary>
        /// 슬롯에 말풍선 보이기
        /// </summary>
        [Melvezo.Handler]
        private void OnHandleSlotCutsceneSpeech(Slot.SlotCutsceneSpeech msg)
        {
            // The speech text, its duration and the bubble type are passed to the slot.
            var slot = GetSlot(msg.SlotEnum);
            slot.ShowSpeechBubble(msg.Speech, msg.Duration, msg.BubbleType);
        }

        /// <summary>
        /// 슬롯의 말풍선 숨기기
        /// </summary>
        [Melvezo.Handler]
        private void OnHandleHideSlotCutsceneSpeech(Slot.HideSlotCutsceneSpeech msg)
        {
            // IsHideAll ends speech on every slot; otherwise only the slot named in the message is
            // cleared.
            if (msg.IsHideAll)
            {
                ForEachSlot(slot => slot.SpeakEnd());
                return;
            }

            Slot slot = GetSlot(msg.SlotEnum);
            slot.SpeakEnd();
        }
        #endregion

        #region Character Presentation
        /// <summary>
        /// 캐릭터를 생성합니다.
        /// </summary>
        public void CreateCharacter(SlotEnum slotEnum, CardDesc card, int hp, CharacterAppear appearData, bool playSound = true)
        {
            // An occupied slot is left untouched, so a repeated recruit message for that slot
            // creates nothing.
            var slot = GetSlot(slotEnum);
            if (slot.Character != null)
                return;

            var isMine = MyPlayerNo == card.Controller;
            // The back state is set from the card's controller before the character exists,
            // without a match highlight.
            slot.DetermineBackState(card.Controller, isMine, false);

            var character = Object.Instantiate(characterPrefab, characterLayer);
            // Both duel flags are read at creation time and fixed for this character's lifetime.
            var useFigureMask = Duel.HasFlag(EvtaRel.Duel.DuelFlag.UseCharacterFigureMask);
            var disableGaugeUI = Duel.HasFlag(EvtaRel.Duel.DuelFlag.DisableCharacterGaugeUI);
            character.Initialize(card, useFigureMask, disableGaugeUI);

            character.transform.localRotation = Quaternion.identity;
            // The character is placed at the slot's world position with identity local rotation
            // under the character layer.
            character.transform.position = slot.transform.position;

            // Linking happens before the appearance plays, so lookups by card id find the new
            // character immediately.
            Slot.Link(slot, character);
            character.gameObject.SetActive(true);
            character.PlayAppearance(appearData, playSound);

            // The slot's rarity look comes from the card data entry for the card's name.
            var entry = CardDataRepository.GetCardData(card.Name);
            slot.SetRarityState(entry.rarity);
        }

        /// <summary>
        /// 캐릭터를 제거합니다.
        /// </summary>
        public void RemoveCharacter(int cardID, SlotEnum slotEnum, bool playPresentation = true)
        {
            // The slot found by card id is recorded before anything changes. It is compared
            // afterwards with slotEnum to detect a mismatch between the logic and the
            // presentation.
            var startSlot = GetSlot(cardID);
            var removalSlotEnum = startSlot != null ? startSlot.SlotEnum as SlotEnum? : null;

            var slot = GetSlot(slotEnum);
            
            // A slot enum with no slot throws before any state is changed.
            if (slot == null) throw new SlotFoundBySlotEnumNullException($"SlotEnum: {slotEnum}");
            
            // The background is reset to neutral and the matching-line module is told, even when
            // the slot turns out to be empty.
            slot.DetermineBackState(PlayerNo.Neutral, false, false);
            
            var matching = Melvezo.GameSystem.FindModule<MatchingLineModule>();
            // The matching-line module is optional; when it is absent, the notification is
            // skipped.
            matching?.OnCharacterRemoval(slot.SlotEnum);
            
            var removalCharacter = slot.Character;

            // An empty slot ends here, after the background reset, and the consistency check is
            // not run.
            if (removalCharacter == null)
                return;

            removalCharacter.PlayDisappearance(playPresentation);
            Slot.Unlink(slot, removalCharacter);

            // Throws when the card id was found in no slot or in a different slot than slotEnum.
            // For example, removing card 12 from Slot3 while card 12 sits on Slot5 throws, after
            // the removal has already been played.
            CheckSlotFromCardIdNull(cardID, slotEnum, removalSlotEnum, removalCharacter.Card.CardId);
        }

        /// <summary>
        /// 프리젠테이션 상에 CardID키와 SlotEnum키가 다른값을 가리키고 있을 때 예외를 발생시킵니다.
        /// </summary>
        private void CheckSlotFromCardIdNull(int logicCardId, SlotEnum logicSlotEnum, SlotEnum? slotEnumFromCardId, int cardIdFromSlotEnum)
        {
            // Only the slot found by card id is compared; cardIdFromSlotEnum and the names are
            // gathered just to build the exception message.
            if (slotEnumFromCardId == null || slotEnumFromCardId.Value != logicSlotEnum)
            {
                var logicCardDesc = duelModule.Duel.FindCardDesc(logicCardId);   
                string logicCardName = logicCardDesc == null? "Logic Card Null" : logicCardDesc.Name;
                
                var message = $"Duel Type : {duelModule.Duel.DuelType.ToString()} / ";
                message += $"LogicCardID: {logicCardId}, LogicSlotEnum: {logicSlotEnum}, LogicCardName: {logicCardName} ";
                
                var cardDescFromCardId = duelModule.Duel.FindCardDesc(cardIdFromSlotEnum);   
                string cardNameFromCardId = cardDescFromCardId == null? "Slot Card Null" : cardDescFromCardId.Name;
                    
                string slotEnumFromCardIdString = slotEnumFromCardId == null ? "not found" : slotEnumFromCardId.Value.ToString();
                
                message += $"PresCardId(FromSlotEnum): {cardIdFromSlotEnum} PresSlotEnum(FromCardID): {slotEnumFromCardIdString}, PresCardName(FromCardId): {cardNameFromCardId}";
                
                throw new SlotEnumCardIdPairMismatchedException(message);
            }
        }
        
        /// <summary>
        /// 캐릭터를 지정 위치로 이동시킵니다.
        /// </summary>
        public void MoveCharacter(int cardID, SlotEnum startSlotEnum, SlotEnum targetSlotEnum, Func<Character, Vector3, Tween> moveAction)
        {
            // Logging
            Slot startSlotFromCardId = GetSlot(cardID);
            // Recorded for the consistency check at the end of the move.
            var startSlotEnumByCardId = startSlotFromCardId != null ? startSlotFromCardId.SlotEnum as SlotEnum? : null; 

            var startSlot = GetSlot(startSlotEnum);
            var character = startSlot.Character;

            var targetSlot = GetSlot(targetSlotEnum);
            var data = CardDataRepository.GetCardData(character.Card.Name);

            // An occupied target only logs an exception; the move still goes ahead and relinks the
            // slot to the moving character.
            if (targetSlot.Character != null)
            {
                UnityEngine.Debug.LogException(new MoveTargetSlotCharacterNotNullException());
            }

            // The links change at once, before the tween plays, so card id lookups see the new
            // slot immediately.
            Slot.Unlink(startSlot, character);
            Slot.Link(targetSlot, character);

            targetSlot.SetRarityState(data.rarity);

            if (character != null)
            {
                var isMine = character.Card.Controller == MyPlayerNo;
                var seq = DOTween.Sequence();
                // Both background updates are dispatched as messages when the sequence starts, and
                // they are handled by this class's UpdateBackStateMessage handler: the target slot
                // takes the controller's colours and the start slot turns neutral.
                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    new Slot.UpdateBackStateMessage
                    {
                        SlotEnum = targetSlotEnum,
                        PlayerNo = character.Card.Controller,
                        IsMine = isMine,
                        IsMatched = false
                    }.Dispatch();
                    new Slot.UpdateBackStateMessage
                    {
                        SlotEnum = startSlotEnum,
                        PlayerNo = PlayerNo.Neutral,
                        IsMine = false,
                        IsMatched = false
                    }.Dispatch();
                });

                if (moveAction == null)
                {
                    // With no custom action, the move uses the configured swap duration and ease
                    // through DefaultMoveAction.
                    moveAction = DefaultMoveAction;
                }
                // Whatever tween the action returns is appended, and the move-complete message is
                // dispatched once it finishes.
                seq.Append(moveAction(character, targetSlot.transform.position));
                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    new ZenviRen.Presentation.OnMoveCompleteMessage()
                    {
                        CardID = character.Card.CardId
                    }.Dispatch();
                });
                Holder.Add(seq);
                
                // Same consistency check as in RemoveCharacter, run against the start slot.
                CheckSlotFromCardIdNull(cardID, startSlotEnum, startSlotEnumByCardId, character.Card.CardId);
            }
            else
            {
                UnityEngine.Debug.LogException(new MoveStartSlotCharacterNullException());
            }
        }

        /// <summary>
        /// 지정된 기본 옵션을 사용해 이동 연출을 재생합니다
        /// </summary>
        /// <param name="character"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public Tween DefaultMoveAction(Character character, Vector3 position)
        {
            // Moves along all three axes, using the character swap duration and ease from the
            // presentation data.
            var duration = PresentationDataRepository.Data.Character.CharacterSwapDuration;
            var ease = PresentationDataRepository.Data.Character.CharacterSwapEase;
            return character.transform.DOMove(position, duration).SetEase(ease);
        }

        /// <summary>
        /// 슬롯간 캐릭터를 교체합니다.
        /// </summary>
        public void SwapCharacter(int startCardId, int endCardId, SlotEnum startSlotEnum, SlotEnum endSlotEnum, string sourceName = null, TriggerType? triggerType = null)
        {
            // Logging
            Slot startSlotFromCardId = GetSlot(startCardId);
            // Each card id's current slot is recorded before the links change, for the two
            // consistency checks below.
            var startSlotEnumByCardId = startSlotFromCardId != null ? startSlotFromCardId.SlotEnum as SlotEnum? : null; 
        
            Slot endSlotFromCardId = GetSlot(endCardId);
            var endSlotEnumByCardId = endSlotFromCardId != null ? endSlotFromCardId.SlotEnum as SlotEnum? : null; 
        
            var startSlot = GetSlot(startSlotEnum);
            // Either missing slot throws before anything is relinked.
            if (startSlot == null) throw new SlotFoundBySlotEnumNullException($"SlotEnum: {startSlotEnum}");
        
            var endSlot = GetSlot(endSlotEnum);
            if (endSlot == null) throw new SlotFoundBySlotEnumNullException($"SlotEnum: {endSlotEnum}");
            
            var character = startSlot.Character;
            var targetCharacter = endSlot.Character;

            // A missing character yields default card data; its rarity is only read when that
            // character exists.
            var data = character != null ? CardDataRepository.GetCardData(character.Card.Name) : default(CardData);
            var targetData = targetCharacter != null ? CardDataRepository.GetCardData(targetCharacter.Card.Name) : default(CardData);
        
            // Both links are set up front, and either side may be null, which lets one character
            // move into an empty slot.
            Slot.Link(startSlot, targetCharacter);
            Slot.Link(endSlot, character);
        
            var action = GetSwapAction(sourceName, triggerType);
        
            Sequence seq = DOTween.Sequence();
        
            if (character != null)
            {
                var endPosition = endSlot.transform.position;
                // The destination is packed as a Vector2 of the slot's x and z, which converts
                // implicitly to a Vector3 for the action.
                seq.Append(action(character.transform, new Vector2(endPosition.x, endPosition.z)));
                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    new ZenviRen.Presentation.OnMoveCompleteMessage()
                    {
                        CardID = character.Card.CardId
                    }.Dispatch();
                });

                // The end slot's background and rarity are updated at once, while the tween is
                // still pending.
                var isMine = MyPlayerNo == character.Card.Controller;
                endSlot.DetermineBackState(character.Card.Controller, isMine, false);
                endSlot.SetRarityState(data.rarity);
                CheckSlotFromCardIdNull(startCardId, startSlotEnum, startSlotEnumByCardId, character.Card.CardId);
            }

            if (targetCharacter != null)
            {
                var startPosition = startSlot.transform.position;
                // This tween is appended after the first character's move and its callback, so the
                // two characters move one after the other, not at the same time.
                seq.Append(action(targetCharacter.transform, new Vector2(startPosition.x, startPosition.z)));
                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    new ZenviRen.Presentation.OnMoveCompleteMessage()
                    {
                        CardID = targetCharacter.Card.CardId
                    }.Dispatch();
                });

                var isMine = MyPlayerNo == targetCharacter.Card.Controller;
                startSlot.DetermineBackState(targetCharacter.Card.Controller, isMine, false);
                startSlot.SetRarityState(targetData.rarity);
                CheckSlotFromCardIdNull(endCardId, endSlotEnum, endSlotEnumByCardId, targetCharacter.Card.CardId);
            }
            else
            {
                // If there was no character in the end slot, the start slot is left empty and
                // drawn as neutral.
                startSlot.DetermineBackState(PlayerNo.Neutral, false, false);
            }
            Holder.Add(seq);
        }
        
        /// <summary>
        /// 슬롯 캐릭터의 스왑 타입
        /// </summary>
        /// <param name="sourceName"></param>
        /// <param name="triggerType"></param>
        /// <returns></returns>
        public Func<Transform, Vector3, Tween> GetSwapAction(string sourceName, TriggerType? triggerType)
        {
            // The default swap is used when no source name or trigger type is given, or when the
            // trigger has no presentation data.
            Func<Transform, Vector3, Tween> defaultAction = DefaultSwapAction;
            // 이동 발원에 대한 트리거 조사
            if (sourceName.IsNullOrEmpty() || triggerType == null)
            {
                return defaultAction;
            }
            
            // 카드, 트리거에 대한 프리젠테이션 조사
            var cardData = CardDataRepository.GetCardPresentationData(sourceName);
            // The trigger data is read from the source card's presentation data for the given
            // trigger type; its presentation name selects the timing and easing tables.
            var triggerData = cardData.GetTriggerData(triggerType.Value);
            var triggerPresentation = CardDataRepository.GetTriggerPresentationData(triggerData.GetPresentationName());
            if (triggerPresentation == null)
            {
                return defaultAction;
            }

            var timingDict = triggerPresentation.TriggerTiming;
            var easingDict = triggerPresentation.TriggerEasing;

            // The local function keeps the two dictionaries, so "SwapDuration" and "SwapEasing"
            // are looked up each time a tween is built.
            Tween TransferAction(Transform target, Vector3 position)
            {
                var tweener = DOTweenEx.DOMoveXZ(target, position, timingDict["SwapDuration"])
                                       .SetEase(easingDict["SwapEasing"]);
                return tweener;
            }

            // Only two specific source card names use the trigger-timed transfer; every other
            // source falls back to the default swap.
            switch (sourceName)
            {
                case "AgentCoulsonPhillipCoulson":
                case "NovaRichardRider": return TransferAction;
                default: return defaultAction;
            }
        }
        /// <summary>
        /// 캐릭터의 생명력을 설정합니다.
        /// </summary>
        public void SetCharacterHP(int cardID, int hp)
        {
            // An unknown card id or an empty slot is ignored.
            var slot = GetSlot(cardID);

            if (slot != null && slot.Character != null)
            {
                var character = slot.Character;

                character.SetHP(hp);
            }
        }
        #endregion

        #region 전장 사용 연출(근접, 원거리)
        [Melvezo.Handler]
        private void CharacterMeleeAttackHandle(ZenviRen.Presentation.CharacterMeleeAttackMessage msg)
        {
            // Forwards the melee data. OnHitAction is invoked once during the advance, and
            // ShowRedBlink flashes the target slot.
            CharacterMeleeAttack(msg.CardID, msg.PresentationData, msg.OnHitAction, msg.TargetSlotEnum, msg.ShowRedBlink);
        }

        [Melvezo.Handler]
        private void CharacterRangeAttackHandle(ZenviRen.Presentation.CharacterRangeAttackMessage msg)
        {
            CharacterRangeAttack(msg.CardID, msg.PresentationData, msg.TargetSlotEnum);
        }

        private void CharacterRangeAttack(int cardId, RangeAttack presData, int targetSlotEnum)
        {
            // The attack is skipped silently when the card has no slot or no character.
            var sourceSlot = GetSlot(cardId);
            if (sourceSlot == null) return;
            var attacker = sourceSlot.Character;
            if (attacker == null) return;
            // 타겟 슬롯이 -1인 경우 리더 타겟으로 발사합니다.
            Vector3 targetPosition = GetSlotEnumPosition(cardId, targetSlotEnum);

            // A ranged attack is an optional backstep, then the fire recoil, then the return to
            // the slot, played in that order in one sequence.
            var seq = DOTween.Sequence();
            if (presData.Backstep.UseBackstep)
            {
                seq.Append(CharacterBackstep(sourceSlot, attacker.transform, targetPosition, presData.Backstep));
            }

            seq.Append(CharacterFireAction(attacker.transform, targetPosition, presData.Advance));
            seq.Append(CharacterReturn(attacker.transform, sourceSlot.transform.position, presData.Return));

            Holder.Add(seq);
        }

        private void CharacterMeleeAttack(int cardId, MeleeAttack presData, Action onHitAction, int targetSlotEnum, bool showRedBlink)
        {
            var slot = GetSlot(cardId);
            if (slot == null) return;
            
            var attacker = slot.Character;
            if (attacker == null) return;
            
            // 타겟 슬롯이 -1인 경우 리더 타겟으로 공격합니다.
            Vector3 targetPosition = GetSlotEnumPosition(cardId, targetSlotEnum);

            // The red blink applies only to slot targets, because a leader target (-1) has no slot
            // to flash.
            if (targetSlotEnum != -1 && showRedBlink)
            {
                var triggerStartEffect = new TriggerStartEffect();
                triggerStartEffect.HitBlinkList = new List<Slot> {GetSlot((SlotEnum) targetSlotEnum)};
                triggerStartEffect.Dispatch();
            }

            // The melee sequence is an optional backstep, an optional advance, then the return,
            // which always plays.
            var seq = DOTween.Sequence();
            
            if (presData.Backstep.UseBackstep)
            {
                seq.Append(CharacterBackstep(slot, attacker.transform, targetPosition, presData.Backstep));
            }
            if (presData.Advance.UseAdvanceStep)
            {
                seq.Append(CharacterAdvanceMelee(attacker.transform, targetPosition, onHitAction, presData.Advance));
                // For the card whose named trigger is usable, a shake is appended after the
                // advance, but only when the target is a slot.
                if (IsArmadilloTriggerActivate(attacker.Card.CardId) && targetSlotEnum != -1)
                {
                    DOTweenEx.AppendCallbackFix(seq, () =>
                    {
                        attacker.PlayDamageShake_Armadillo();
                    });
                }
            }
            seq.Append(CharacterReturn(attacker.transform, slot.transform.position, presData.Return));

            Holder.Add(seq);
        }

        /// <summary>
        /// 슬롯 열거형 값을 가지고 월드 위치를 반환합니다.
        /// <br/> -1이면 리더 타겟 위치를, 아니면 target까지의 방향으로 Slot 사이즈의 절반만큼 앞선 위치를 반환합니다.
        /// </summary>
        /// <returns></returns>
        private Vector3 GetSlotEnumPosition(int cardId, int targetSlotEnum)
        {
            // Both branches need the attacker's slot from GetSlot(cardId); the callers check it
            // before calling.
            var source = GetSlot(cardId);
            Vector3 targetPosition = default(Vector3);

            Transform target;
            float TargetSize;
            if (targetSlotEnum == -1)
            {
                // The leader target belongs to the side opposite the attacker's slot owner, at the
                // attacker's column.
                var player = source.PlayerNo != MyPlayerNo ? MyPlayerNo : OpponentPlayerNo;
                target = leaderTargets[player][source.Column];
                targetPosition = target.position;
                return targetPosition;
            }
            var targetSlot = GetSlot((SlotEnum) targetSlotEnum);
            target = targetSlot.transform;
            // Half the slot height is the stop distance. For example, with the source at (0,0,0),
            // the target at (0,0,10) and a slot height of 4, the result is (0,0,8).
            TargetSize = Slot.GetSize().y * 0.5f; 
            
            var dir = targetSlot.transform.position - source.transform.position;
            var normalizedDir = dir.normalized;
            targetPosition = target.position - normalizedDir * TargetSize; 
            
            return targetPosition;
        }

        /// <summary>
        /// 앞으로 발사하는 액션
        /// </summary>
        private Sequence CharacterFireAction(Transform character, Vector3 targetPosition, CharacterAdvanceRange fireAction)
        {
            // The direction is either world up for the Default type, or away from the target for
            // any other type.
            var seq = DOTween.Sequence();
            
            Vector3 direction;
            if (fireAction.FireActionType == FireAction.Default)
            {
                direction = Vector3.up;
            }
            else
            {
                direction = character.position - targetPosition;
                direction.Normalize();
            }

            // The move is relative, so the character shifts by direction times distance from
            // wherever it stands. For example, Default with distance 0.5 lifts it 0.5 units.
            var fireToEnemyAction = character.DOMove(direction * fireAction.FireActionDistance, fireAction.FireActionDuration);
            fireToEnemyAction.SetRelative();
            fireToEnemyAction.SetEase(fireAction.FireActionEase);
            seq.Append(fireToEnemyAction);

            return seq;
        }
        
        [Melvezo.Handler]
        private void OnHandle(CharacterBackStepMessage msg)
        {
            // Plays only the backstep part of an attack for this card, with the same lookups and
            // target rules as the attack methods.
            Slot slot = GetSlot(msg.CardID);
            
            if (slot == null) return;
            
            Character character = slot.Character;
            if (character == null) return;
            
            Vector3 targetPosition = GetSlotEnumPosition(msg.CardID, msg.TargetSlotEnum);
            CharacterBackstep(slot, character.transform, targetPosition, msg.PresentationData.Backstep);
        }

        /// <summary>
        /// 공격 방향의 반대로 물러났다가 일부 되돌아오는 시퀀스
        /// <param name="slot">대상 슬롯</param>
        /// <param name="character">공격자 캐릭터</param>
        /// <param name="targetPosition">공격 방향</param>
        /// <param name="backstep">백스탭의 정보</param>
        /// </summary>
        private Sequence CharacterBackstep(Slot slot, Transform character, Vector3 targetPosition, CharacterBackstep backstep)
        {
            // The character first snaps to the slot centre. It then moves away from the target by
            // 95% of the distance in the first half of the duration, using the configured ease,
            // and covers the remaining 5% in the second half.
            var seq = DOTween.Sequence();

            var characterPosition = slot.transform.position;
            var direction = (characterPosition - targetPosition).normalized;
            character.transform.position = characterPosition; // 슬롯 중앙

            // For example, a distance of 1 and a duration of 0.4 give 0.95 units in 0.2 s, then
            // 0.05 units in 0.2 s.
            var firstPosition = 0.95f;
            var ratioTime = 0.5f;

            var firstTween = character.DOMove(direction * backstep.BackstepDistance * firstPosition,
                backstep.BackstepDuration * ratioTime);
            {
                // 먼저 기존의 반대 방향으로 밀어냄
                firstTween.SetRelative();
                firstTween.SetEase(backstep.BackstepEase);
            }

            var secondTween = character.DOMove(direction * backstep.BackstepDistance * (1f - firstPosition),
                backstep.BackstepDuration * (1f - ratioTime));
            secondTween.SetRelative();

            seq.Append(firstTween);
            seq.Append(secondTween);

            return seq;
        }
 

        /// <summary>
        /// 근접 공격을 실행하는 시퀀스
        /// </summary>
        private Sequence CharacterAdvanceMelee(Transform character, Vector3 targetPosition, Action onHitAction, CharacterAdvanceMelee advanceMelee)
        {
            var seq = DOTween.Sequence();
            var moveTarget = targetPosition - character.position;
            moveTarget.Normalize();
            
            Vector3 destPosition = Vector3.zero;
            // Destinations: ToTargetSub stops at the target point. ToOutOfScreen uses the unit
            // direction times 15 as an absolute world position. Any other type leaves the
            // destination at the origin.
            switch (advanceMelee.DestinationType)
            {
                case DestiationType.ToTargetSub:// 목표 대상 위치로 이동
                    destPosition = targetPosition;
                    break;
                case DestiationType.ToOutOfScreen: // 화면 밖 으로 이동
                    destPosition = moveTarget * 15f;                        
                    break;
            }

            var tween = character.DOMove(destPosition, advanceMelee.AdvanceDuration);
            {
                tween.SetEase(advanceMelee.AdvanceEase);
            }

            // The hit fires once, on the first update where the distance to the target grows. For
            // example, distances 5, 3, 1, 2 fire the hit at the update that reads 2.
            var hitCalled = false; // hit 이벤트는 한 번만 호출
            // The starting value is large enough that the first update never counts as moving
            // away.
            var formerMagnitude = 9999f; // 갱신 전 거리
            tween.OnUpdate(() =>
            {
                if (hitCalled)
                    return;

                var currentMagnitude = (character.transform.position - targetPosition).magnitude; // 갱신 후 거리
                if (formerMagnitude < currentMagnitude)               // 대상에서 멀어지기 시작하는 순간에 호출됨.
                {
                    onHitAction?.Invoke();
                    hitCalled = true;
                }

                formerMagnitude = currentMagnitude; //거리 갱신
            });

            // If the character never started moving away, for example because it stopped exactly
            // on the target, the hit is invoked on completion instead.
            tween.OnComplete(() =>
            {
                if (hitCalled == true || onHitAction == null) return;
                onHitAction();                              // 이동 중에 호출되지 않았으면 완료 시 호출
            });

            seq.Append(tween);

            return seq;
        }

        /// <summary>
        /// 슬롯으로 되돌아가는 Sequence 반환
        /// </summary>
        private Sequence CharacterReturn(Transform character, Vector3 slotPosition, CharacterReturn returnData)
        {
            var seq = DOTween.Sequence();
            // The wait always comes first. A return duration of 0.001 s or less snaps the
            // character back with a callback instead of tweening.
            DOTweenEx.AppendIntervalFix(seq, returnData.ReturnWaitDuration);

            if (returnData.ReturnDuration > 0.001f)
            {
                var tween = character.DOMove(slotPosition, returnData.ReturnDuration);
                tween.SetEase(returnData.ReturnEase);
                seq.Append(tween);
            }
            else
            {
                // Duration이 0이면 즉시 슬롯 위치로 되돌림
                DOTweenEx.AppendCallbackFix(seq, () =>
                {
                    character.position = slotPosition;
                });
            }

            return seq;
        }
        #endregion

        #region 캐릭터 공격 처리
        /// <summary>
        /// 캐릭터에 대미지를 가합니다.
        /// </summary>
        public void HitCharacter(int cardID, int damage, CharacterHitData hitData)
        {
            // An unknown card id or an empty slot is ignored.
            Slot slot = GetSlot(cardID);
            if (slot == null) return;
            
            Character character = slot.Character;
            if (character == null) return;
            // 대미지가 있고 아르마딜로 트리거를 발동할 수 있을 때
            if (damage != 0 && IsArmadilloTriggerActivate(cardID))
            {
                character.PlayDamageShake_Armadillo();
                return;
            }
            
            character.PlayDamaged(hitData, damage);
        }

        /// <summary>
        /// 아르마딜로 트리거를 발동할 수 있는지를 검사합니다.
        /// </summary>
        private bool IsArmadilloTriggerActivate(int cardId)
        {
            // The check uses the duel logic's battlefield rather than the presentation slots: the
            // card must be on it, have the exact trigger card name and report its trigger usable.
            var character = Duel.Battlefield.FindCharacter(cardId);
            if (character == null)
                return false;
            
            var isTrigger = false;
            isTrigger = character.Name == "ArmadilloAntonioRodriguez";
            
            if (!isTrigger)
                return false;

            var isArmadilloTriggerUsable = character.IsTriggerUsable();
            return isArmadilloTriggerUsable;
        }
        #endregion

        #region Getter
        /// <summary>
        /// 캐릭터 최대 생명력 변경
        /// </summary>
        public void SetCharacterHPMax(int cardID, int hp)
        {
            // The max-HP and attack setters both skip unknown card ids and empty slots.
            Slot slot = GetSlot(cardID);

            if (slot == null || slot.Character == null)
                return;

            Character character = slot.Character;

            character.SetHPMax(hp);
        }

        /// <summary>
        /// 캐릭터 공격력 변경
        /// </summary>
        public void SetCharacterATK(int cardID, int atk)
        {
            Slot slot = GetSlot(cardID);

            if (slot == null || slot.Character == null)
                return;

            slot.Character.SetATK(atk);
        }

        /// <summary>
        /// 지도자 데이터 가져오기
        /// </summary>
        /// <param name="playerNo"></param>
        /// <returns></returns>
        public Leader GetLeader(PlayerNo playerNo)
        {
            // Any player number other than the local one returns OpponentLeader.
            return playerNo == MyPlayerNo ? MyLeader : OpponentLeader;
        }

        /// <summary>
        /// 슬롯 데이터 가져오기
        /// </summary>
        /// <param name="slotIndex"></param>
        /// <returns></returns>
        public Slot GetSlotBySlotIndex(int slotIndex)
        {
            // No range check; the index must lie within the slots list.
            return slots[slotIndex];
        }

        /// <summary>
        /// 카드 아이디를 이용해 슬롯 가져오기
        /// </summary>
        public Slot GetSlot(int cardID)
        {
            // Linear scan over the slots, returning the first one whose character has this card
            // id, or null when none does.
            foreach (var slot in slots)
            {
                if (slot.Character == null)
                    continue;

                if (slot.Character.Card.CardId != cardID)
                    continue;

                return slot;
            }

            return null;
        }

        /// <summary>
        /// 슬롯 검색
        /// </summary>
        public Slot GetSlot(SlotEnum slotEnum)
        {
            // Linear scan by slot enum. It returns null when no slot matches, which callers such
            // as RemoveCharacter and SwapCharacter turn into exceptions.
            foreach (var slot in slots)
            {
                if (slot.SlotEnum != slotEnum)
                    continue;

                return slot;
            }

            return null;
        }

        /// <summary>
        /// 지정된 슬롯을 기준으로 해당 위치의 슬롯을 변환합니다.
        /// <br/> 범위를 초과하는 경우 NULL 반환
        /// </summary>
        public Slot GetRelativeSlot(Slot pivot, int column, int row, bool allowNull = false)
        {
            // The offsets are added to the pivot's presentation column and row. The result is null
            // when outside the grid; otherwise the slot at index column + row × Column. For
            // example, with a Column of 4, a pivot at (1,2) and an offset of (1,-1), the slot at
            // index 6 is returned.
            column += pivot.PresentationColumn;
            row += pivot.PresentationRow;

            if (column < 0 || row < 0)
                return null;

            if (column >= EvtaRel.Duel.Battlefield.Column || row >= EvtaRel.Duel.Battlefield.Row)
                return null;

            var index = column + row * EvtaRel.Duel.Battlefield.Column;
            return slots[index];
        }

        /// <summary>
        /// 주위에 활성화된 슬롯 반환
        /// </summary>
        public List<Slot> GetNearSlots(Slot pivot)
        {
            // Visits the eight offsets around the pivot; the outer loop's value is passed as the
            // column offset. Positions outside the grid are dropped, so corner slots get fewer
            // neighbours.
            var result = new List<Slot>();
            for (var vertical = -1; vertical <= 1; vertical++)
            for (var horizontal = -1; horizontal <= 1; horizontal++)
            {
                if (vertical == 0 && horizontal == 0)
                    continue;

                var target = GetRelativeSlot(pivot, vertical, horizontal, true);
                if (target != null)
                    result.Add(target);
            }

            return result;
        }

        /// <summary>
        /// 모든 슬롯에 대해 액션 실행
        /// </summary>
        public void ForEachSlot(System.Action<Slot> slotAction)
        {
            // The loop runs to the battlefield Size, not slots.Count, so the list must hold at
            // least Size slots.
            for (var index = 0; index < EvtaRel.Duel.Battlefield.Size; index++)
            {
                var slot = slots[index];
                slotAction(slot);
            }
        }

        /// <summary>
        /// 캐릭터가 있는 모든 슬롯을 차례로 방문
        /// <para> slot의 Character가 NULL 아닌 경우에만 실행합니다 </para>
        /// </summary>
        public void ForEachCharacter(Action<int, Character> characterAction)
        {
            for (var index = 0; index < EvtaRel.Duel.Battlefield.Size; index++)
            {
                var slot = slots[index];
                if (slot.Character == null)
                    continue;
                
                characterAction(index, slot.Character);
            }
        }

        /// <summary>
        /// 특정 캐릭터를 검색합니다.
        /// <br/> 해당하는 캐릭터가 없으면 Null을 반환합니다.
        /// </summary>
        public Character FindCharacter(string cardName, bool isOpponent)
        {
            for (var index = 0; index < EvtaRel.Duel.Battlefield.Size; index++)
            {
                var slot = slots[index];
                var character = slot.Character;

                // The owner test passes local slots when isOpponent is false, and the other slots
                // when it is true.
                var isCorrectOwner = (slot.PlayerNo == MyPlayerNo) != isOpponent;
                if (character == null
                    || !isCorrectOwner
                    || character.Card.Name != cardName)
                    continue;

                return character;
            }

            return null;
        }
        #endregion // Getter

        #region Hide

        /// <summary>
        /// 슬롯, 카드스택, 라이브러리를 모두 숨깁니다.
        /// </summary>
        public void Hide()
        {
            // Hides the card stacks and libraries of both players. The slot loop runs once per
            // player, so every slot is hidden twice.
            var playerNos = new List<PlayerNo>()
            {
                PlayerNo.Player1,
                PlayerNo.Player2
            };

            foreach (var player in playerNos)
            {
                cardstacks[player].SetActive(false);
                foreach (var slot in slots)
                { 
                    slot.SetVisible(false);
                }
                libraries[player].SetActive(false);
            }
        }

        #endregion
        /// <summary>
        /// 캠페인 스테이지용도
        /// </summary>
        /// <param name="stageNo"></param>
        public void SetupCampaign(int stageNo)
        {
            // The stage number is not used; campaign setup only hides the battlefield.
            Hide();
        }

        public void RecoverCampaign(int stageNo)
        {
        }
        /// <summary>
        /// 스파이크 카드!
        /// </summary>
        public bool IsSpikeBroken { get; private set; }

        /// <summary>
        /// 연출 진행중에는 슬롯을 숨깁니다.
        /// </summary>
        public void ShowSlots(bool isEffect)
        {
            // True marks the spike as broken, hides all slots at once, and plays the one-shot cut
            // effect under the slot layer at sorting order -2. When that effect finishes, a
            // looping effect is created if SlotEffect is empty and attached to the slot layer.
            // False clears the flag and shows every slot, but leaves SlotEffect in place.
            if(isEffect)
            {
                IsSpikeBroken = true;
                CommonTools.EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_slot_cut_001", null, true, effect =>
                {
                    effect.transform.SetParent(slotLayer);

                    var sortingGroup = GameObjectExtMethod.GetOrAddComponent<SortingGroup>(effect);
                    sortingGroup.sortingOrder = -2;

                    var helper = GameObjectExtMethod.GetOrAddComponent<EffectPolisherProcessor>(effect);
                    helper.MinimumEmissionRateMultiplier = 1f;
                    helper.MinimumBurstMultiplier = 0.1f;
                    helper.Process(true);
                }, () =>
                {
                    if (SlotEffect == null)
                    {
                        SlotEffect = CommonTools.EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_slot_cut_roop", null, false, null, null, false);
                    }
                    SlotEffect.transform.SetParent(slotLayer, true);

                }, false);
                HideSlots();
            }
            else
            {
                IsSpikeBroken = false;
                foreach (var slot in slots)
                {
                    slot.SetVisible(true);
                }
            }
        }

        /// <summary>
        /// Turns on the god-ray light over the table (the "TableGodRay" object under the
        /// Battlefield), when the scene has one.
        /// </summary>
        public void EnableTableGodRay()
        {
            // Does nothing when the battlefield has no "TableGodRay" child.
            var godRay = battlefield.transform.FindChildByName("TableGodRay");
            if (godRay != null) godRay.gameObject.SetActive(true);
        }

        /// <summary>
        /// 전장 슬롯을 숨깁니다.
        /// </summary>
        public void HideSlots()
        {
            // Only hides the slots; IsSpikeBroken and SlotEffect are not touched.
            foreach (var slot in slots)
            {
                slot.SetVisible(false);
            }
        }
        
        #region 라이브러리 및 사용된 카드 영역 출력
        /// <summary>
        /// 모든 카드의 라이브러리와 사용된 카드 영역을 보여줍니다.
        /// </summary>
        public void ShowLibraryAndUsedZone()
        {
            // Fades from alpha 0 to 1 over the battlefield appear duration.
            FadeLibraryAndUsedZone(0f, 1f, false);
        }

        /// <summary>
        /// 모든 카드의 라이브러리와 사용된 카드 영역을 숨깁니다.
        /// </summary>
        public void HideLibraryAndUsedZone(bool direct)
        {
            FadeLibraryAndUsedZone(1f, 0f, direct);
        }

        /// <summary>
        /// Both players' card stacks and libraries are activated, even when fading out, and get a
        /// CanvasGroup added if missing. direct sets the final alpha at once; otherwise each starts
        /// at fromAlpha and a fade tween is added to Holder.
        /// </summary>
        private void FadeLibraryAndUsedZone(float fromAlpha, float toAlpha, bool direct)
        {
            var duration = PresentationTimingConstants.BattlefieldAppearDuration;

            var targetArray = new PlayerNo[]
            {
                PlayerNo.Player1,
                PlayerNo.Player2
            };

            var index = 0;
            while (index < targetArray.Length)
            {
                var cardstack = targetArray[index];

                var cardstackContainer = cardstacks[cardstack];
                cardstackContainer.SetActive(true);
                var usedCanvasGroup = cardstackContainer.GetOrAddComponent<CanvasGroup>();

                var library = libraries[cardstack];
                library.SetActive(true);
                var libraryCanvasGroup = library.GetOrAddComponent<CanvasGroup>();

                if (direct)
                {
                    usedCanvasGroup.alpha = toAlpha;
                    libraryCanvasGroup.alpha = toAlpha;
                }
                else
                {
                    usedCanvasGroup.alpha = fromAlpha;
                    Holder.Add(usedCanvasGroup.DOFade(toAlpha, duration));

                    libraryCanvasGroup.alpha = fromAlpha;
                    Holder.Add(libraryCanvasGroup.DOFade(toAlpha, duration));
                }

                index++;
            }
        }
        #endregion

        /// <summary>
        /// 기본 연출
        /// </summary>
        /// <param name="target"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private static Tween DefaultSwapAction(Transform target, Vector3 position)
        {
            // Moves with DOMoveXZ using the shared swap duration and ease; GetSwapAction falls
            // back to this method.
            var duration = PresentationDataRepository.Data.Character.CharacterSwapDuration;
            var ease = PresentationDataRepository.Data.Character.CharacterSwapEase;
            var tweener = DOTweenEx.DOMoveXZ(target, position, duration)
                                   .SetEase(ease);
            return tweener;
        }
    }
}
