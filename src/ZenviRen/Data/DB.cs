/*
 * 정적 허브 DB는 저장소를 두 단계로 채운다. PreAssetBundleInit은 현지화 저장소를 만들거나 다시 읽는다. PostAssetBundleInit은 현지화
 * 저장소가 없으면 먼저 PreAssetBundleInit을 부르고, 나머지 저장소를 정해진 순서로 새로 만든다. 저장소마다 Create로 감싸서, 예외가 나면 로그만 남기고
 * 해당 속성을 null로 둔다. 그래서 IsInitialized가 true여도 개별 속성은 null일 수 있다. CampaignStageDataManager와
 * SpecialMissionDataManager만 Join을 거쳐 Melvezo.GameSystem에 등록되고, 교체될 때 이전 인스턴스는 등록에서 빠진다.
 * SaveFilesLoadManager는 이렇게 만든 저장소 가운데 몇 개를 다시 읽게 하므로 PostAssetBundleInit 뒤에 불러야 뜻이 있다.
 */
namespace ZenviRen.Data
{
    using System;
    using System.Collections.Generic;
    using ZenviRen.Localization;
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// 게임 데이터 허브. 모든 데이터 저장소를 만들고 들고 있다.
    /// PreAssetBundleInit은 에셋 번들 전에 (부트스트랩, 번들 정착 직후) 불리며 Resources만으로 읽을 수 있는
    /// 현지화 데이터를 준비한다. PostAssetBundleInit은 앱 번들이 준비된 뒤 나머지 테이블을 모두 읽는다.
    /// 둘 다 다시 불릴 수 있고 (재시작, 추가 다운로드), 그때마다 저장소를 새로 만든다.
    /// </summary>
    public static class DB
    {
        /// <summary>PostAssetBundleInit이 끝까지 돌았는지 여부.</summary>
        public static bool IsInitialized { get; private set; }

        #region 에셋 번들 이전
        /// <summary>
        /// 처음 null일 때 한 번만 만들어지고, 이후 호출에서는 같은 인스턴스를 다시 읽기만 한다. 그래서 이 참조를 잡아 둔 코드도 재초기화 뒤 같은 객체를 본다.
        /// </summary>
        public static LocalizationDataRepository LocalizationDataRepository { get; private set; }
        #endregion

        #region 에셋 번들 이후
        /// <summary>
        /// Create가 실패하면 null이 되고, 그때 TurnTime은 기본 턴 시간표로 채워진다.
        /// </summary>
        public static CommonConstants CommonConstants { get; private set; }
        /// <summary>타임아웃 횟수별 턴 제한 시간(초). DuelParameter.TurnTimeTable로 넘어간다.</summary>
        public static List<int> TurnTime { get; private set; }
        /// <summary>
        /// 여기부터의 저장소는 PostAssetBundleInit이 불릴 때마다 새 인스턴스로 바뀐다. 이전 인스턴스를 들고 있는 코드는 갱신 전 객체를 계속 본다.
        /// </summary>
        public static PresentationDataRepository PresentationDataRepository { get; private set; }
        public static CutsceneDataRepository CutsceneDataRepository { get; private set; }
        public static CardDataRepository CardDataRepository { get; private set; }
        public static CardRarityDataRepository CardRarityDataRepository { get; private set; }
        public static CardRenewalDataRepository CardRenewalDataRepository { get; private set; }
        public static CardLevelEnhanceDataRepository CardLevelEnhanceDataRepository { get; private set; }
        public static CardLevelUpRepository CardLevelUpRepository { get; private set; }
        /// <summary>
        /// 속성 이름과 형식 이름이 다르다. 이 속성에는 TurnByCosmicFragmentDataRepository 인스턴스가 담긴다.
        /// </summary>
        public static TurnByCosmicFragmentDataRepository CosmicFragmentDropRatioDataRepository { get; private set; }
        public static LeaderDataRepository LeaderDataRepository { get; private set; }
        public static LeaderSpeechDataRepository LeaderSpeechDataRepository { get; private set; }
        public static TriggerDataRepository TriggerDataRepository { get; private set; }
        public static InitialDeckDataRepository InitialDeckDataRepository { get; private set; }
        public static AIDataRepository AIDataRepository { get; private set; }
        public static BattleConfigDataRepository BattleConfigDataRepository { get; private set; }
        public static DuelSceneParameterDataRepository DuelSceneParameterDataRepository { get; private set; }
        /// <summary>
        /// Join으로 GameSystem에 등록되는 두 속성 중 하나다. 다른 하나는 바로 아래 SpecialMissionDataManager다.
        /// </summary>
        public static CampaignStageDataManager CampaignStageDataManager { get; private set; }
        public static SpecialMissionDataManager SpecialMissionDataManager { get; private set; }
        public static EventModeDataRepository EventModeDataRepository { get; private set; }
        public static RoguelikeDataRepository RoguelikeDataRepository { get; private set; }
        public static OperationDataManager OperationDataManager { get; private set; }
        public static TutorialDataRepository TutorialDataRepository { get; private set; }
        public static MissionObjectiveDataRepository MissionObjectiveDataRepository { get; private set; }
        public static MissionTargetDataRepository MissionTargetDataRepository { get; private set; }
        public static SubObjectiveDataRepository SubObjectiveDataRepository { get; private set; }
        public static PVPTierDataRepository PVPTierDataRepository { get; private set; }
        public static AdvancedArenaDataRepository AdvancedArenaDataRepository { get; private set; }
        public static CompetitiveArenaDataRepository CompetitiveArenaDataRepository { get; private set; }
        public static GuildDataRepository GuildDataRepository { get; private set; }
        public static ShopDataRepository ShopDataRepository { get; private set; }
        public static ShopItemDataRepository ShopItemDataRepository { get; private set; }
        public static RandomBoxDataRepository RandomBoxDataRepository { get; private set; }
        public static RewardDataRepository RewardDataRepository { get; private set; }
        public static SubscriptionDataRepository SubscriptionDataRepository { get; private set; }
        public static AttendanceRewardDataRepository AttendanceRewardDataRepository { get; private set; }
        public static CollectionDataRepository CollectionDataRepository { get; private set; }
        public static SynergyIconDataRepository SynergyIconDataRepository { get; private set; }
        public static TipSentenceDataRepository TipSentenceDataRepository { get; private set; }
        public static CensoredWordDataRepository CensoredWordDataRepository { get; private set; }
        public static NameRegexDataRepository NameRegexDataRepository { get; private set; }
        public static ServerContantsRepository ServerContantsRepository { get; private set; }
        public static EventQuestDataRepository EventQuestDataRepository { get; private set; }
        #endregion

        /// <summary>
        /// 에셋 번들 이전 초기화: 시작 화면과 언어 설정이 쓰는 현지화 데이터. 이미 있는 저장소는 고른 언어를
        /// 지키도록 다시 읽기만 한다.
        /// </summary>
        public static void PreAssetBundleInit()
        {
            // 시작하자마자 false로 내려, 재초기화가 진행되는 동안이나 PostAssetBundleInit이 끝나기 전에는 준비 완료로 보이지 않게 한다.
            IsInitialized = false;

            // 이미 있으면 새로 만들지 않는다. 생성자는 Create 바깥에서 불리므로, 생성자에서 난 예외는 그대로 호출자에게 올라간다.
            if (LocalizationDataRepository == null)
            {
                LocalizationDataRepository = new LocalizationDataRepository();
            }
            // Create의 반환값을 버리므로, Reload가 실패해도 로그만 남고 LocalizationDataRepository는 null로 바뀌지 않는다.
            // 람다가 같은 인스턴스를 돌려주는 것은 Create가 Func<T>를 받기 때문이다.
            Create(() => { LocalizationDataRepository.Reload(); return LocalizationDataRepository; });
        }

        /// <summary>
        /// 에셋 번들 이후 초기화. 순서: 상수, 연출, 카드와 리더 (트리거가 둘을 읽는다), 트리거, 덱과 AI,
        /// 스테이지, 나머지 (컬렉션, 금칙어가 카드와 현지화를 읽는다).
        /// </summary>
        public static void PostAssetBundleInit()
        {
            // 마지막 줄에서만 true가 된다. 그래서 중간에 예외가 밖으로 새면 false로 남는다.
            IsInitialized = false;

            // 부트스트랩이 PreAssetBundleInit을 건너뛰었어도 여기서 먼저 갖춘다. PreAssetBundleInit이 IsInitialized를 다시
            // false로 두지만 이미 false라 달라지는 것은 없다.
            if (LocalizationDataRepository == null)
            {
                PreAssetBundleInit();
            }

            // 로더가 null을 주면 생성자가 빈 사전으로 대신하므로, 그때는 기본값만 쓰일 뿐 실패가 아니다. 예외가 날 때만 Create가 null을 준다.
            CommonConstants = Create(() => new CommonConstants());
            // 속성이 null이어도 CommonConstants.DefaultTurnTime은 속성이 아니라 같은 이름의 형식 CommonConstants의 정적
            // 필드로 풀린다. 새 List로 복사하므로 TurnTime을 고쳐도 DefaultTurnTime 배열은 그대로다. 예: TurnTime0=120,
            // TurnTime1=60만 있으면 [120, 60]이 되고, TurnTime1 없이 TurnTime2만 있으면 [120]에서 멈춘다. 하나도 없으면
            // [90, 60, 30]이다.
            TurnTime = CommonConstants != null ? CommonConstants.GetTurnTimeTable() : new List<int>(CommonConstants.DefaultTurnTime);

            PresentationDataRepository = Create(() => { var r = new PresentationDataRepository(); r.Load(); return r; });
            // 새 인스턴스의 Data는 null이므로, force 없이도 Load가 반드시 읽는다.
            CutsceneDataRepository = Create(() => { var r = new CutsceneDataRepository(); r.Load(); return r; });

            // Create는 저장소마다 따로 돌므로, 카드 저장소가 실패해도 아래 줄은 계속 실행된다. 그 뒤 DB.CardDataRepository를 읽는 쪽은
            // null을 만난다.
            CardDataRepository = Create(() => { var r = new CardDataRepository(); r.Init(); return r; });
            CardRarityDataRepository = Create(() => new CardRarityDataRepository());
            CardRenewalDataRepository = Create(() => new CardRenewalDataRepository());
            CardLevelEnhanceDataRepository = Create(() => new CardLevelEnhanceDataRepository());
            CardLevelUpRepository = Create(() => new CardLevelUpRepository());
            CosmicFragmentDropRatioDataRepository = Create(() => new TurnByCosmicFragmentDataRepository());
            LeaderDataRepository = Create(() => { var r = new LeaderDataRepository(); r.Load(); return r; });
            LeaderSpeechDataRepository = Create(() => new LeaderSpeechDataRepository());
            TriggerDataRepository = Create(() => new TriggerDataRepository());

            InitialDeckDataRepository = Create(() => new InitialDeckDataRepository());
            AIDataRepository = Create(() => new AIDataRepository());
            BattleConfigDataRepository = Create(() => new BattleConfigDataRepository());
            // 생성자가 Data/DuelSceneParameterData를 읽는다. 테이블이 없으면 빈 사전이 되어 Get이 모든 스테이지에 새 기본 인자를 준다.
            DuelSceneParameterDataRepository = Create(() => new DuelSceneParameterDataRepository());

            // 인자는 왼쪽부터 평가되므로 이전 관리자를 먼저 읽고, 새 관리자는 스테이지와 그룹 데이터를 다 읽은 뒤에 Join으로 교체된다. 새 것 생성이 실패해
            // null이면 이전 것은 해제만 되고 속성은 null이 된다.
            CampaignStageDataManager = Join(CampaignStageDataManager, Create(() => { var r = new CampaignStageDataManager(); r.LoadStageData(); r.LoadStageGroupData(); return r; }));
            SpecialMissionDataManager = Join(SpecialMissionDataManager, Create(() => { var r = new SpecialMissionDataManager(); r.LoadMissionData(); r.LoadChapterData(); return r; }));
            // 이 줄부터는 Join을 거치지 않아 DB가 GameSystem에 등록하지 않는다.
            EventModeDataRepository = Create(() => { var r = new EventModeDataRepository(); r.LoadStageData(); r.LoadStageGroupData(); r.LoadDecorationData(); return r; });
            RoguelikeDataRepository = Create(() => { var r = new RoguelikeDataRepository(); r.LoadStageData(); r.LoadPowerUpData(); return r; });
            OperationDataManager = Create(() => new OperationDataManager());
            TutorialDataRepository = Create(() => new TutorialDataRepository());
            MissionObjectiveDataRepository = Create(() => new MissionObjectiveDataRepository());
            MissionTargetDataRepository = Create(() => new MissionTargetDataRepository());
            SubObjectiveDataRepository = Create(() => new SubObjectiveDataRepository());

            PVPTierDataRepository = Create(() => { var r = new PVPTierDataRepository(); r.Load(); return r; });
            AdvancedArenaDataRepository = Create(() => new AdvancedArenaDataRepository());
            CompetitiveArenaDataRepository = Create(() => new CompetitiveArenaDataRepository());
            GuildDataRepository = Create(() => new GuildDataRepository());

            ShopDataRepository = Create(() => new ShopDataRepository());
            ShopItemDataRepository = Create(() => new ShopItemDataRepository());
            RandomBoxDataRepository = Create(() => new RandomBoxDataRepository());
            RewardDataRepository = Create(() => new RewardDataRepository());
            SubscriptionDataRepository = Create(() => new SubscriptionDataRepository());
            AttendanceRewardDataRepository = Create(() => new AttendanceRewardDataRepository());
            CollectionDataRepository = Create(() => new CollectionDataRepository());
            SynergyIconDataRepository = Create(() => { var r = new SynergyIconDataRepository(); r.Load(); return r; });
            TipSentenceDataRepository = Create(() => new TipSentenceDataRepository());
            CensoredWordDataRepository = Create(() => new CensoredWordDataRepository());
            NameRegexDataRepository = Create(() => new NameRegexDataRepository());
            ServerContantsRepository = Create(() => new ServerContantsRepository());
            EventQuestDataRepository = Create(() => new EventQuestDataRepository());

            // Create가 null을 준 저장소가 있어도 true가 된다. 그러니 개별 저장소는 쓰는 쪽에서 따로 null을 확인해야 한다.
            IsInitialized = true;
        }

        /// <summary>
        /// 저장소 하나를 만든다. 테이블 하나가 없거나 깨져도 나머지는 읽히도록, 예외는 로그로 남기고 null을 준다.
        /// </summary>
        static T Create<T>(Func<T> create) where T : class
        {
            // 모든 Exception을 잡는다. 로그에는 형식 이름과 메시지만 남고 스택 추적은 남지 않는다.
            try
            {
                return create();
            }
            catch (Exception e)
            {
                Debug.LogError($"DB: {typeof(T).Name} 초기화 실패: {e.Message}");
                // class 제약 덕에 null을 돌려줄 수 있다. 호출한 쪽 속성은 null로 덮여 이전 인스턴스 참조도 사라진다.
                return null;
            }
        }

        /// <summary>
        /// 서버 테이블 갱신("update_story")을 자기 [Handler]로 받는 저장소를 디스패처에 붙인다. 갈아 끼운 이전 것은 뗀다.
        /// </summary>
        static T Join<T>(T previous, T next) where T : class
        {
            // 첫 호출처럼 previous가 null이면 해제를 건너뛴다. previous와 next가 같은 인스턴스면 해제한 뒤 다시 등록한다.
            if (previous != null) Melvezo.GameSystem.UnregisterObject(previous);
            if (next != null) Melvezo.GameSystem.RegisterObject(next);
            // next를 그대로 돌려주므로 호출 쪽은 한 식으로 교체와 대입을 함께 한다.
            return next;
        }

        /// <summary>
        /// 번들 다운로드가 끝난 뒤, 편집 도구가 저장하는 디자인 파일(연출, 컷신, 리더 오프셋/등장, 시너지 아이콘)을
        /// 패치된 내용으로 다시 읽는다.
        /// </summary>
        public class SaveFilesLoadManager
        {
            /// <summary>
            /// 정적 초기화로 한 번만 만들어지는 단일 인스턴스다. DB 초기화 여부와 관계없이 접근할 수 있다.
            /// </summary>
            public static SaveFilesLoadManager Instance { get; } = new SaveFilesLoadManager();

            /// <summary>
            /// DB.IsInitialized와는 별개다. Initialize가 한 번 불리면 true가 되고, 이 코드에서 다시 false로 돌아가지 않는다.
            /// </summary>
            public bool IsInitialized { get; private set; }

            /// <summary>
            /// PostAssetBundleInit보다 먼저 불리면 저장소가 모두 null이라 ?.가 전부 건너뛰는데도 IsInitialized는 true가 된다.
            /// </summary>
            public void Initialize()
            {
                // force=true라 이미 읽은 데이터가 있어도 다시 읽는다. CutsceneDataRepository는 Data가 새 객체로 바뀌므로
                // PresentationData도 새 값을 가리킨다.
                PresentationDataRepository?.Load(true);
                CutsceneDataRepository?.Load(true);
                LeaderDataRepository?.Load(true);
                SynergyIconDataRepository?.Load();
                IsInitialized = true;
            }
        }
    }
}
