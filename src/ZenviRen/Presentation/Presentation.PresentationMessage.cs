/*
 * Defines the message and query types sent to presentation code for the background, the camera,
 * board characters and slots, the all-out attack sequence, hand cards, the used zone and the
 * library. Messages are field-only payloads whose base class ties them to a slot, a card id, a
 * player or to nothing in particular. Types with no fields carry meaning through their type alone.
 * Query types hold input fields set by the sender and output fields for the receiver to fill; in
 * the all-out attack query, the outputs are marked QueryReply.
 */
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Presentation
{
    #region background

    public class ChangeBackGroundImgMessage : PresentationMessageBase
    {
        public string BgName;
    }
    #endregion

    #region CarmeraScene

    /// <summary>
    /// TargetLaneNo is the input and NeedToMove is the answer, which stays false unless the
    /// receiver sets it.
    /// </summary>
    public class NeedToMoveCameraQuery : PresentationQueryBase
    {
        public int TargetLaneNo;
        public bool NeedToMove;
    }

    public class MoveCameraMessage : PresentationMessageBase
    {
        public int TargetLaneNo;
    }

    public class AttachCameraMessage : PresentationMessageBase
    {
        public int TargetCardId;
    }

    public class DetachCameraMessage : PresentationMessageBase
    {
    }

    #endregion

    #region DuelScene
    public class RecruitCharacterMessage : SlotMessageBase
    {
        public CardDesc CardToRecruit;
        public int Hp;
        public CharacterAppear PresentationData;
        /// <summary>
        /// The field initialiser turns sound on by default, so a sender must set false explicitly
        /// to mute it.
        /// </summary>
        public bool PlaySound = true;
    }

    public class NoticeUpdateMessage : SlotMessageBase
    {
        public PlayerNo playerNo;
        public CardDesc Card;
        public int NoticeCount;
        public bool IsETB;
    }
    
    public class UpdateSlotLockMessage : SlotMessageBase
    {
        public CardDesc Card;
        public bool IsLocked;
    }

    public class DropCosmicCubeMessage : SlotMessageBase
    {
        public PlayerNo playerNo;
        public int ShardCount;
        /// <summary>
        /// Uses the state enum declared by the execution-side DropCosmicCube type rather than a
        /// presentation copy of it.
        /// </summary>
        public EvtaRel.Duel.Execution.DropCosmicCube.CubeState State;
        public bool CreateImmediately;
    }

    public class SetCosmicCubeShardCountMessage : SlotMessageBase
    {
        public int shardCount;
    }

    public class DropLootMessage : SlotMessageBase
    {
        public string LootId;
        public int ItemCount;
    }

    public class ConsumeLootMessage : SlotMessageBase
    {
        public string LootId;
        public int ItemCount;
    }

    /// <summary>
    /// Unlike the slot-based loot messages above, this one derives from PresentationMessageBase and
    /// names its slot and player in its own fields.
    /// </summary>
    public class FireLootToLeaderMessage : PresentationMessageBase
    {
        public SlotEnum SlotEnum;
        public PlayerNo PlayerNo;
        public string LootId;
        public int ItemCount;
    }

    public class PlayLeaderLootEffectMessage : PlayerMessageBase
    {
        public string LootId;
    }

    public class SetCharacterControllerMessage : CardIdMessageBase
    {
        public CardDesc Card;
        public PlayerNo NewController;
    }

    public class RemoveCharacterMessage : CardIdMessageBase
    {
        public SlotEnum SlotEnum;
        /// <summary>
        /// Defaults to true, so the removal is presented unless the sender turns it off.
        /// </summary>
        public bool PlayPresentation = true;
    }

    public class MoveCharacterMessage : CardIdMessageBase
    {
        public SlotEnum StartSlotEnum;
        public SlotEnum TargetSlotEnum;
        /// <summary>
        /// Null uses the default swap move.
        /// </summary>
        public Func<ZenviRen.DuelScene.Character, Vector3, DG.Tweening.Tween> MoveAction;
    }

    /// <summary>
    /// A trigger form of the move that also carries a source name and a trigger type, but has no
    /// custom move action.
    /// </summary>
    public class MoveCharacterTriggerMessage : CardIdMessageBase
    {
        public SlotEnum StartSlotEnum;
        public SlotEnum TargetSlotEnum;
        public string SourceName;
        public EvtaRel.Data.TriggerType TriggerType;
    }

    public class OnMoveCompleteMessage : CardIdMessageBase
    {
    }
    
    public class SwapCharacterMessage : CardIdMessageBase
    {
        /// <summary>
        /// The base class carries one card id and EndCardId carries the second, so a single message
        /// names both swapped characters.
        /// </summary>
        public int EndCardId;
        public SlotEnum StartSlotEnum;
        public SlotEnum EndSlotEnum;
    }

    public class SwapCharacterTriggerMessage : CardIdMessageBase
    {
        public int EndCardId;
        public string SourceName;
        public EvtaRel.Data.TriggerType TriggerType;
        public SlotEnum StartSlotEnum;
        public SlotEnum EndSlotEnum;
    }

    public class SetCharacterHpMessage : CardIdMessageBase
    {
        public int Hp;
    }

    public class SetCharacterHpMaxMessage : CardIdMessageBase
    {
        /// <summary>
        /// Uses the same field name as SetCharacterHpMessage, so handlers tell current HP and
        /// maximum HP apart only by the message type.
        /// </summary>
        public int Hp;
    }

    public class SetCharacterAttackMessage : CardIdMessageBase
    {
        public int Attack;
    }

    public class SetCharacterConditionMessage : CardIdMessageBase
    {
        public Condition Condition;
    }
    
    public class SetCharacterGradientMessage : CardIdMessageBase
    {
        public bool IsTurnOn;
        public ZenviRen.DuelScene.Character.GradientType GradientType;
    }

    public class PlayExhaustedPresentationMessage : CardIdMessageBase
    {
        public bool IsTurnOn;
        public ZenviRen.Data.TriggerPresentationData Trigger;
    }

    public class CharacterMeleeAttackMessage : CardIdMessageBase
    {
        public MeleeAttack PresentationData;
        /// <summary>
        /// A callback supplied by the sender that the handler can invoke; it is null unless set.
        /// </summary>
        public Action OnHitAction;
        /// <summary>
        /// This slot field is an int, unlike the SlotEnum fields of the move and swap messages, so
        /// a SlotEnum value needs a cast to fill it.
        /// </summary>
        public int TargetSlotEnum;
        /// <summary>
        /// Defaults to true, so senders that leave it alone get the red blink.
        /// </summary>
        public bool ShowRedBlink = true;
    }
    
    /// <summary>
    /// Shares PresentationData, OnHitAction and TargetSlotEnum with the melee attack message but
    /// has no ShowRedBlink flag.
    /// </summary>
    public class CharacterBackStepMessage : CardIdMessageBase
    {
        public MeleeAttack PresentationData;
        public Action OnHitAction;
        public int TargetSlotEnum;
    }

    public class CharacterRangeAttackMessage : CardIdMessageBase
    {
        public RangeAttack PresentationData;
        public int TargetSlotEnum;
    }

    public class HitCharacterMessage : CardIdMessageBase
    {
        public CharacterHitData PresentationData;
        public int Damage;
    }
    
    public class HealCharacterMessage : CardIdMessageBase
    {
        public int HealPoints;
    }

    public class RemoveCharacterConditionMessage : CardIdMessageBase
    {
        public int ConditionId;
    }

    public class ShowCharacterFloatingMessage : CardIdMessageBase
    {
        public int PowerBonus;
        public int LifeBonus;
    }

    public class SetRecruitOptionMessage : CardIdMessageBase
    {
        public SlotEnum EnumSlot;
        public EvtaRel.Duel.RecruitOption Option;
        public bool isCharacter;
    }

    public class SetSlotConditionMessage : PresentationMessageBase
    {
        public SlotEnum SlotEnum;
        public EvtaRel.Duel.SlotCondition Condition;
    }

    public class RemoveSlotConditionMessage : PresentationMessageBase
    {
        public SlotEnum SlotEnum;
        public int ConditionId;
    }
    #endregion
    
    #region AllOutAttack

    public class AllOutAttackHideScreen : PresentationMessageBase
    {
    }
    
    public class AllOutAttackStartLeaderMessage : PresentationMessageBase
    {
        public int AttackCharacterCount;
    }
    
    public class AllOutAttackStartCutMessage : PresentationMessageBase
    {
        public string LeaderName;
        public string Speech;
        public float Duration;
        public float DurationPerLetter;
        public bool IsLeaderDead;
        public int SoundIndex;
    }
    
    public class AllOutAttackCameraMoveMessage : PresentationMessageBase
    {
    }
    
    public class AllOutAttackEnergyUpMessage : PresentationMessageBase
    {
    }

    public class AllOutAttackEnergyDownMessage : PresentationMessageBase
    {
        public List<SlotEnum> AttackerSlotEnumList;
    }

    public class AllOutAttackSideCutInMessage : PresentationMessageBase
    {
        public string CardName;
        public bool IsRightSide;
    }
    
    /// <summary>
    /// IsMyLeader and AttackerNameList are the inputs. Every QueryReply field is an output for the
    /// receiver to fill: the durations and the attacking Leader.
    /// </summary>
    public class AllOutAttackInitializeQuery : PresentationQueryBase
    {
        public bool IsMyLeader;
        public List<string> AttackerNameList;

        [Melvezo.QueryReply]
        public float LeaderMoveDuration;
        [Melvezo.QueryReply]
        public float CameraMoveDuration;
        [Melvezo.QueryReply]
        public float StartSequenceDuration;
        [Melvezo.QueryReply]
        public float LeftCutInDuration;
        [Melvezo.QueryReply]
        public float RightCutInDuration;
        [Melvezo.QueryReply]
        public float CharacterCutInDuration;
        [Melvezo.QueryReply]
        public float AllCutInDuration;
        [Melvezo.QueryReply]
        public ZenviRen.DuelScene.Leader AttackerLeader;
    }

    public class AllOutAttackSetPresentationOption : PresentationMessageBase
    {
        public ZenviRen.DuelScene.BattlelineAttackType Type;
        public bool Active;
        public bool OneTimeOption;
    }
    
    public class AllOutAttackCharacterCutInMessage : PresentationMessageBase
    {
        public string CardName;
    }
    
    public class AllOutAttackEndMessage : PresentationMessageBase
    {
    }

    public class AllOutAttackSetFinishEffect : PresentationMessageBase
    {
        public int CardId;
        public float BackstepDuration;
    }  
    
    public class AllOutAttackShowCutIn : PresentationMessageBase
    {
        public List<string> CharacterList;
    }
    
    #endregion

    #region HandCard

    public class AddMyHandCardMessage : PresentationMessageBase
    {
        public CardDesc CardToAdd;
        public int Level;
        public bool ShowAnimation;
    }

    public class AddOpponentHandCardMessage : PresentationMessageBase
    {
        public int Count;
    }

    public class DrawMyCardMessage : PresentationMessageBase
    {
        public CardDesc CardToDraw;
        public int Level;
        public int LibraryCount;
    }

    public class DrawOpponentCardMessage : PresentationMessageBase
    {
        /// <summary>
        /// Takes a list of card descriptions, whereas AddOpponentHandCardMessage takes only a
        /// count.
        /// </summary>
        public List<CardDesc> Cards;
        public int LibraryCount;
        public bool IsReplaced;
    }

    /// <summary>
    /// The single-card form identifies the card by id, while DiscardMyCardsMessage takes full card
    /// descriptions.
    /// </summary>
    public class DiscardMyCardMessage : PresentationMessageBase
    {
        public int CardIdToDiscard;
    }

    public class DiscardMyCardsMessage : PresentationMessageBase
    {
        public List<CardDesc> CardsToDiscard;
    }

    public class DiscardOpponentCardMessage : PresentationMessageBase
    {
        public List<CardDesc> CardsToDiscard;
        public bool MoveToLibrary;
    }

    public class AddCardToUsedZoneMessage : PlayerMessageBase
    {
        public int CardID;
    }

    public class RemoveUsedZoneCardMessage : PlayerMessageBase
    {
        public int CardID;
    }

    public class ClearUsedZoneMessage : PlayerMessageBase
    {
    }

    /// <summary>
    /// Output stays 0 unless the receiver fills it, and unlike the all-out attack replies it has no
    /// QueryReply attribute.
    /// </summary>
    public class CountCardInUsedZoneQuery : PlayerQueryBase
    {
        public int Output;
    }
    #endregion

    public class AddCardsToLibraryMessage : PlayerMessageBase
    {
        public int Count;
    }

    public class UpdateLibraryMessage : PlayerMessageBase
    {
        public int Count;
    }
}
