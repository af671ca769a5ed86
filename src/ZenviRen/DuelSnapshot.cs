/*
 * Saves an in-progress single-player duel, or the data needed to replay one, as text files under
 * the app's persistent data folder, and restores them later. SaveCurrentDuel and SaveReplayDuel
 * write the files. HasData, CheckLoadDataValid, GetDuelType and GetDuel inspect them. LoadJsonDuel
 * and ReplayJsonDuel deserialize them and dispatch a state switch. ApplyJsonDuel then rebuilds the
 * scene presentation from the restored duel. The static isSaving flag is shared by the save paths
 * and the deferred deletion, so a delete never runs while a save is writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Sirenix.OdinInspector;
using Melvezo;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Objective;
using EvtaRel.Duel.Scenario;
using EvtaRel.Duel.Scenario.Condition;
using EvtaRel.Snapshot;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;


namespace ZenviRen
{
    /// <summary>
    /// Every method reads or writes fixed relative paths under Application.persistentDataPath, so
    /// the snapshot is global to the app, not per caller.
    /// </summary>
    public static class DuelSnapshot
    {
        private static readonly string jsonDuelPath = "DuelData/Duel.json";
        private static readonly string jsonDuelSceneParameterPath = "DuelData/DuelSceneParameter.json";
        private static readonly string jsonScenarioPath = "DuelData/Scenario.json";
        private static readonly string jsonObserveDataPath = "DuelData/ObserveData.json";

        /// <summary>
        /// These are the paths the save and load methods actually use; each file holds the text
        /// returned by the serializer calls in the save methods.
        /// </summary>
        private static readonly string binaryJsonDuelPath = "DuelData/Duel.bin";
        private static readonly string binaryDuelSceneParameterPath = "DuelData/DuelSceneParameter.bin";
        private static readonly string binaryScenarioPath = "DuelData/Scenario.bin";
        private static readonly string binaryObserveDataPath = "DuelData/ObserveData.bin";

        /// <summary>
        /// Holds the copy of the duel taken at save time; it stays assigned after SaveCurrentDuel
        /// returns.
        /// </summary>
        private static Duel duelClone;
        /// <summary>
        /// Set to true around the file writes in both save methods. A second save that starts while
        /// it is true returns at once, and ProcessDeleteData waits on it.
        /// </summary>
        private static bool isSaving = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveCurrentDuel(Duel duel, DuelSceneParameter dParam)
        {
            // Besides the reentry guard, the checks below skip saving for ended duels, PvP,
            // CampaignStage, Challenge and RankingPVE duels, and any duel run while an
            // ObserverDuelModule is present.
            if (isSaving)
                return;

            if (duel.IsDuelEnd || DuelTypeExtMethod.IsPvp(duel.DuelType))
            {
                return;
            }

            if (duel.DuelType == DuelParameter.DuelType.CampaignStage
                || duel.DuelType == DuelParameter.DuelType.Challenge)
            {
                return;
            }

            if (duel.DuelType == DuelParameter.DuelType.RankingPVE)
            {
                return;
            }

            if (GameSystem.FindModule<ObserverDuelModule>() != null)
                return;

            // The time is stamped on the live duel before cloning, so the saved clone carries the
            // same timestamp.
            duel.UpdateDuelTime(DateTime.UtcNow);

            // The clone, not the live duel, is serialized, so the running duel can keep changing
            // while the text is produced.
            duelClone = duel.Clone() as Duel;

            isSaving = true;

            var json = duelClone.SerializeToBase64Encoded();
            SaveText(binaryJsonDuelPath, json);

            var dParamJson = SerializeAllFields.ConvertToBase64Encoded(dParam, true);
            SaveText(binaryDuelSceneParameterPath, dParamJson);

            // A scenario file is written only for scripted duel types, and only when the
            // ScenarioDuelModule holds a scenario.
            if (duelClone.DuelType.IsScripted())
            {
                ScenarioDuelModule scenarioDuelModule = GameSystem.FindModule<ScenarioDuelModule>();
                if (scenarioDuelModule.Scenario != null)
                {
                    var scenarioJson = SerializeAllFields.ConvertToBase64Encoded(scenarioDuelModule.Scenario, true);
                    SaveText(binaryScenarioPath, scenarioJson);
                }
            }

            isSaving = false;
        }

        /// <summary>
        /// Writes the scene parameter and the ObserveDataModule's observe data, the two files that
        /// ReplayJsonDuel reads back; the duel file itself is not touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveReplayDuel(DuelSceneParameter dParam)
        {
            if (isSaving)
            {
                return;
            }

            isSaving = true;

            var dParamJson = SerializeAllFields.ConvertToBase64Encoded(dParam, true);
            SaveText(binaryDuelSceneParameterPath, dParamJson);

            var observeModule = GameSystem.FindModule<ObserveDataModule>();
            var observeDataJson = SerializeAllFields.ConvertToBase64Encoded(observeModule.ObserveData, true);
            SaveText(binaryObserveDataPath, observeDataJson);

            isSaving = false;
        }

        /// <summary>
        /// Polls once per fixed update until no save is in progress. It then overwrites the duel
        /// and scenario files with empty text, so HasData and the load checks treat them as absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerator ProcessDeleteData()
        {
            while (isSaving)
                yield return new WaitForFixedUpdate();

            SaveText(binaryJsonDuelPath, string.Empty);
            SaveText(binaryScenarioPath, string.Empty);
        }

        /// <summary>
        /// Deletion is deferred by handing the coroutine to Chore.Execute, so callers return before
        /// the files are cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteData()
        {
            Func<IEnumerator> func = ProcessDeleteData;
            Chore.Execute(func);
        }

        /// <summary>
        /// True while a saved duel is on disk (DeleteData clears it); unlike CheckLoadDataValid it
        /// does not read the duel.
        /// </summary>
        /// <summary> True once a saved duel has been loaded or replayed from the snapshot files. </summary>
        public static bool IsOpened { get; private set; }

        /// <summary>
        /// LoadText yields null for a missing file and an emptied file yields an empty string; both
        /// count as no data.
        /// </summary>
        public static bool HasData => !string.IsNullOrEmpty(LoadText(binaryJsonDuelPath));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckLoadDataValid()
        {
            try
            {
                var jsonDuel = LoadText(binaryJsonDuelPath);
                var jsonDuelParam = LoadText(binaryDuelSceneParameterPath);
                if (jsonDuel.IsNullOrEmpty() || jsonDuelParam.IsNullOrEmpty())
                {
                    return false;
                }

                // GetDuel reads both files again and deserializes the duel in full.
                var duel = GetDuel();
                if (duel == null)
                    return false;

                if (duel.DuelVersion != DuelConstant.DuelVersion)
                {
                    DeleteData();
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                DeleteData();
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DuelParameter.DuelType GetDuelType()
        {
            var jsonDuel = LoadText(binaryJsonDuelPath);
            var jsonDuelParam = LoadText(binaryDuelSceneParameterPath);
            if ((jsonDuel.IsNullOrEmpty() || jsonDuelParam.IsNullOrEmpty()))
                return DuelParameter.DuelType.PVE;

            var duel = LoadSavedDuel(jsonDuel);
            return duel.DuelType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Duel GetDuel()
        {
            var jsonDuel = LoadText(binaryJsonDuelPath);
            var jsonDuelParam = LoadText(binaryDuelSceneParameterPath);
            if ((jsonDuel.IsNullOrEmpty() || jsonDuelParam.IsNullOrEmpty()))
                return null;

            return LoadSavedDuel(jsonDuel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadJsonDuel()
        {
            var jsonDuel = LoadText(binaryJsonDuelPath);
            var jsonDuelParam = LoadText(binaryDuelSceneParameterPath);
            if ((jsonDuel.IsNullOrEmpty() || jsonDuelParam.IsNullOrEmpty()))
            {
                Debug.Log("저장된 듀얼이 없습니다.");
                return;
            }

            var duel = LoadSavedDuel(jsonDuel);

            DuelSceneParameter dParam = null;
            // The scene parameter is saved as its runtime type, so it must be read back as that
            // subclass. For example, a Trial duel reads an OperationDuelSceneParameter. Duel types
            // not listed here leave dParam null, and it is dispatched as null.
            switch (duel.DuelType)
            {
                case DuelParameter.DuelType.SpecialMission:
                    dParam = DeserializeBson<SpecialMissionDuelSceneParameter>(jsonDuelParam);
                    break;
                case DuelParameter.DuelType.CampaignStage:
                    dParam = DeserializeBson<CampaignDuelSceneParameter>(jsonDuelParam);
                    break;
                case DuelParameter.DuelType.Trial:
                    dParam = DeserializeBson<OperationDuelSceneParameter>(jsonDuelParam);
                    break;
                case DuelParameter.DuelType.Challenge:
                case DuelParameter.DuelType.RankingPVE:
                    dParam = DeserializeBson<DuelSceneParameter>(jsonDuelParam);
                    break;
                case DuelParameter.DuelType.PVE:
                case DuelParameter.DuelType.OriginalStory:
                    dParam = DeserializeBson<DuelSceneParameter>(jsonDuelParam);
                    break;
                default:
                    break;
            }

            Scenario scenario = null;
            // The scenario file is read regardless of the duel's type; any non-empty text is
            // deserialized as a Scenario.
            var jsonScenario = LoadText(binaryScenarioPath);
            if (!jsonScenario.IsNullOrEmpty()) 
                scenario = DeserializeBson<Scenario>(jsonScenario);

            IsOpened = true;
            MVStateModule.SwitchToRecoverDuel action = new MVStateModule.SwitchToRecoverDuel()
            {
                Duel = duel,
                DuelSceneParameter = dParam,
                Scenario = scenario
            };
            // From here the state module owns the restore; this method does no further work.
            action.Dispatch(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReplayJsonDuel(PlayerNo playerNo = PlayerNo.Player1, bool isShowHandCard = false)
        {
            var jsonObserveData = LoadText(binaryObserveDataPath);
            if (jsonObserveData.IsNullOrEmpty())
            {
                Debug.Log("저장된 듀얼이 없습니다.");
                return;
            }
            ObserveData observeData = DeserializeBson<ObserveData>(jsonObserveData);
            // The saved MyPlayerNo is replaced before the parameter is used, so the same replay
            // can be viewed from either player.
            observeData.DuelParameter.MyPlayerNo = playerNo;

            var jsonDuelParam = LoadText(binaryDuelSceneParameterPath);
            if (jsonDuelParam.IsNullOrEmpty())
            {
                Debug.Log("저장된 듀얼이 없습니다.");
                return;
            }

            DuelSceneParameter dParam = null;
            // The parameter subclass is chosen from the observe data's duel type, not from a saved
            // duel. Types that are not listed leave dParam null.
            switch (observeData.DuelParameter.Type)
            {
                case DuelParameter.DuelType.SpecialMission:
                    dParam = DeserializeBson<SpecialMissionDuelSceneParameter>(jsonDuelParam);
                    break;
                case DuelParameter.DuelType.CampaignStage:
                    dParam = DeserializeBson<CampaignDuelSceneParameter>(jsonDuelParam);
                    break;
                case DuelParameter.DuelType.Trial:
                    dParam = DeserializeBson<OperationDuelSceneParameter>(jsonDuelParam);
                    break;
                case DuelParameter.DuelType.Challenge:
                case DuelParameter.DuelType.RankingPVE:
                    dParam = DeserializeBson<DuelSceneParameter>(jsonDuelParam);
                    break;
                case DuelParameter.DuelType.PVE:
                case DuelParameter.DuelType.OriginalStory:
                    dParam = DeserializeBson<DuelSceneParameter>(jsonDuelParam);
                    break;
            }

            IsOpened = true;
            MVStateModule.SwitchToReplayDuel action = new MVStateModule.SwitchToReplayDuel()
            {
                Actions = observeData.ObserveActions,
                DuelParameter = observeData.DuelParameter,
                DuelSceneParameter = dParam,
                IsObserveModeShowHand = isShowHandCard,
            };
            action.Dispatch(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyJsonDuel(Duel duel)
        {
            var duelExecution = new List<IExecution>();

            if (!duel.DuelType.IsPvp())
            {
                // The timer start is both applied to the duel and queued for presentation, so the
                // model and the UI agree on the new start time.
                var setDuelTimerStartTimeExecution = new SetDuelTimerStartTime(DateTime.UtcNow);
                duel.ProcessDuelExecution(setDuelTimerStartTimeExecution);
                duelExecution.Add(setDuelTimerStartTimeExecution);
            }

            duelExecution.Add(MakeSnapshotExecution(duel));

            // Player1 is always handled before Player2 here, regardless of MyPlayerNo.
            foreach (var playerNo in new List<PlayerNo>() { PlayerNo.Player1, PlayerNo.Player2})
            {
                var player = duel.GetPlayer(playerNo);
                var hand = player.GetHand();
                foreach (var card in hand.GetCardList())
                {
                    duelExecution.AddRange(card.HandCardUIExecutions);
                }
            }

            // Every slot's conditions are asked to rebuild their executions, with the slot's enum
            // passed so each can target its position.
            duel.Battlefield.ForEachSlot(slot =>
                {
                    slot.ForeachSlotCondition(slotCondition =>
                    {
                        duelExecution.AddRange(slotCondition.ProcessRecoverCondition(duel, slot.SlotEnum));
                    });
                }
            );

            // Only slots returned by GetCharacterSlots are visited, and each one's GetCharacter
            // result is used directly.
            var slots = duel.Battlefield.GetCharacterSlots();
            foreach (var slot in slots)
            {
                var character = slot.GetCharacter();
                character.ForeachCondition(condition =>
                {
                    duelExecution.AddRange(condition.ProcessRecoverCondition(duel, character.CardId));
                });
            }

            // If no interpreter is registered, the collected executions are not presented. The
            // timer execution has still been applied to the duel.
            var interpreter = GameSystem.ModuleManager.Find<ZenviRen.DuelScene.PresentationInterpreter>();
            if (interpreter != null)
            {
                interpreter.AddPresentation(duelExecution);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Duel LoadSavedDuel(string binaryJsonDuel)
        {
            LoadAOTSettiing();

            // Besides the text, the duel needs the card, trigger, level enhance and cosmic
            // fragment tables from the data repositories.
            var duel = Duel.DeserializeFromBase64Encoded(binaryJsonDuel,
                CardDataRepository.Table, TriggerDataRepository.Table, new CardLevelEnhanceTable(CardLevelEnhanceDataRepository.EnhanceTable), new TurnByCosmicFragmentTable(CosmicFragmentDropRatioDataRepository.Table));

            return duel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static RecoverSnapshot MakeSnapshotExecution(Duel newDuel)
        {
            var myPlayer = newDuel.GetPlayer(newDuel.MyPlayerNo);
            var myPlayerResult = GetPlayerSnapshotResult(myPlayer);

            var oppPlayer = newDuel.GetPlayer(newDuel.MyPlayerNo.GetOppositePlayerNo());
            var oppPlayerResult = GetPlayerSnapshotResult(oppPlayer);

            var battlefieldResult = GetBattlefieldSnapshotResult(newDuel);
            var duelvalueResult = GetDuelValueSnapshotReuslt(newDuel);

            return new RecoverSnapshot(myPlayerResult, oppPlayerResult, battlefieldResult, duelvalueResult);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T DeserializeJson<T>(string jsonString)
        {
            var serializer = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects
            };

            return JsonConvert.DeserializeObject<T>(jsonString, serializer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T DeserializeBson<T>(string bsonString)
        {
            var serializedBytes = Convert.FromBase64String(bsonString);
            var memoryStream = new MemoryStream(serializedBytes);
            var reader = new BsonReader(memoryStream);

            var serializer = new JsonSerializer()
            {
                TypeNameHandling = TypeNameHandling.All,
            };

            return serializer.Deserialize<T>(reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static PlayerSnapshotResult GetPlayerSnapshotResult(Player newPlayer)
        {
            var playerNo = newPlayer.PlayerNo;
            var hp = newPlayer.HP;
            // Computes the HP already lost. For example, MaxHp 30 and HP 18 give lostHp 12.
            var lostHp = newPlayer.MaxHp - hp;

            var hand = newPlayer.GetHand();
            // The draw count is capped by the cards left in the library. For example, 3 cards left
            // with MaxHandAfterDraw 5 gives a draw of 3.
            var draw = Math.Min(newPlayer.GetLibrary().Count, hand.MaxHandAfterDraw);

            var usedZone = newPlayer.GetUsedZone();

            return new PlayerSnapshotResult(playerNo, hp, lostHp, hand, draw, usedZone);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BattlefieldSnapshotResult GetBattlefieldSnapshotResult(Duel newDuel)
        {
            var battlefield = newDuel.Battlefield;
            var myPlayerNo = newDuel.MyPlayerNo;
            // Both sides' slot-to-character pairs are taken, plus the map of cosmic cube slots,
            // all keyed from the local player's number.
            var mySlotInfo = battlefield.GetSlotEnumCharacterPair(newDuel.MyPlayerNo);
            var oppPlayerNo = myPlayerNo.GetOppositePlayerNo();
            var oppSlotInfo = battlefield.GetSlotEnumCharacterPair(oppPlayerNo);
            var cosmicCubeCodeSlotMap = battlefield.FindCosmicCubeSlot();

            return new BattlefieldSnapshotResult(myPlayerNo, mySlotInfo, oppPlayerNo, oppSlotInfo, cosmicCubeCodeSlotMap);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DuelValueSnapshotResult GetDuelValueSnapshotReuslt(Duel newDuel)
        {
            // Only the turn side, turn number and phase are captured for the duel-wide snapshot.
            var turnPlayer = newDuel.TurnSide;
            var turn = newDuel.Turn;
            var phase = newDuel.Phase;

            return new DuelValueSnapshotResult(turnPlayer, turn, phase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadAOTSettiing()
        {
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<string>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<int>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<DuelFlag>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<AreaCondition>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<CharacterFlag>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<SlotCondition>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<SlotFlag>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<PlayerCondition>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<Instruction>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<string, List<EvtaRel.Data.TriggerData>>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<IDuelAction>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<ICondition>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<IExecution>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<IObjective>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<UsedEventCardInfo>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<IDuelAIUsableAction>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<CardDesc>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureList<EvtaRel.SlotEnum>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<PlayerNo, Archive>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<EvtaRel.Data.CardRarity, List<int>>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<string, Records>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<PlayerFlag, int>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<ScoreCase, int>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<string, RecruitOption>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<string, bool>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<string, string>();
            Newtonsoft.Json.Utilities.AotHelper.EnsureDictionary<SlotEnum, EvtaRel.Duel.Slot>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string LoadText(string path)
        {
            // A missing file yields null rather than throwing; callers check the result with
            // IsNullOrEmpty.
            var fullpath = PathEx.Combine(Application.persistentDataPath, path);
            if (!File.Exists(fullpath))
            {
                return null;
            }
            else
            {
                return FileEx.ReadAllText(fullpath);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SaveText(string path, string text)
        {
            string saveDirectory = PathEx.Combine(Application.persistentDataPath, "DuelData");
            if (!Directory.Exists(saveDirectory))
            {
                Directory.CreateDirectory(saveDirectory);
            }

            path = PathEx.Combine(Application.persistentDataPath, path);
            File.WriteAllText(path, text);
        }
    }
}
