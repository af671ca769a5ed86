/*
 * Base module that owns the current Duel and answers rule queries by passing that Duel to
 * DuelProcessor, DuelCalculator or the battlefield. The Duel is either built fresh by CreateDuel
 * or set from an existing one by RecoverDuel, and one of these must run before StartDuel or any
 * query. Subclasses decide how actions are applied, how giving up works and how a result is
 * finished. StartDuel only issues a start action through the subclass's AddDuelAction.
 */
using System.Collections.Generic;
using Melvezo;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using Slot = EvtaRel.Duel.Slot;
using Character = EvtaRel.Duel.Character;

namespace ZenviRen
{
    public abstract class DuelModule : Module
    {
        public Duel Duel { get; private set; }

        public void RecoverDuel(Duel duel)
        {
            Duel = duel;
        }

        public void CreateDuel(DuelParameter duelParameter)
        {
            // The battle config is chosen by duel type and stage ID.
            BattleConfigData battleConfigData = BattleConfigFactory.CreateBattleConfig(duelParameter.Type, duelParameter.stageID);
            // Level-enhance and cosmic-fragment tables are wrapped from repository data each time
            // a duel is created.
            Duel = new Duel(duelParameter, CardDataRepository, TriggerDataRepository, new CardLevelEnhanceTable(CardLevelEnhanceDataRepository.EnhanceTable), new TurnByCosmicFragmentTable(CosmicFragmentDropRatioDataRepository.Table), battleConfigData);
        }

        public virtual void StartDuel()
        {
            // Starting is an ordinary action sent through the overridable AddDuelAction. Any hook
            // a subclass places there, such as objective checks, also runs for the start.
            DuelActionStartDuel action = new DuelActionStartDuel(Duel.MyPlayerNo);
            AddDuelAction(action);
        }

        public abstract void GiveUpDuel();
        public abstract void Finish(PVPResult result, System.Action success, System.Action failed);
        public abstract void AddDuelAction(IDuelAction action);
        
        public virtual bool IsValidAction(IDuelAction action)
        {
            return DuelProcessor.ValidateAction(Duel, action);
        }

        public List<Slot> GetValidatedSlotList(PlayerNo pno, int cardId)
        {
            return DuelProcessor.GetValidatedSlotList(Duel, pno, cardId);
        }

        public EnumDictionary<SlotEnum, int> GetRecommendRecruitMatchingSlots(PlayerNo playerNo, int cardId)
        {
            return DuelCalculator.GetRecommendRecruitMatchingSlots(Duel, playerNo, cardId);
        }

        public List<Slot> GetMovableSlotList(PlayerNo pno, SlotEnum slotEnum)
        {
            return DuelProcessor.GetMovableSlotList(Duel, pno, slotEnum);
        }

        public bool IsNonTargetingEventCardUsable(PlayerNo playerNo, int cardId)
        {
            return DuelProcessor.IsNonTargetingEventCardUsable(Duel, playerNo, cardId);
        }

        public bool IsCharacterMovable(PlayerNo playerNo, SlotEnum slotEnum)
        {
            return DuelProcessor.IsCharacterMovable(Duel, playerNo, slotEnum);
        }

        public List<SlotEnum> GetTargettingFilterEffectRange(PlayerNo usePlayerNo, SlotEnum mainTarget, int cardId, TriggerData triggerData)
        {
            return DuelProcessor.GetTargettingFilterEffectRange(Duel, usePlayerNo, mainTarget, cardId, triggerData);
        }

        public bool CheckSkipButtonStatus(PlayerNo playerNo)
        {
            return DuelProcessor.CheckSkipButtonStatus(Duel, playerNo);
        }

        public Character FindCharacter(int cardId)
        {
            // Looks only at characters on the battlefield, by card ID.
            return Duel.Battlefield.FindCharacter(cardId);
        }
    }
}
