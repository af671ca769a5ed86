/*
 * Client-side stubs that turn typed method calls into remote requests, grouped under the service
 * strings TestingCard, Deck, FriendPVP, PVPRoom, InstantPVP and RankingPVP, plus a RankingArena
 * handler that here only stores its connection. Every method packs its parameters into the
 * matching nested Arg type and passes it, with a service string and a method string, to an
 * ISilvervineConnection. The plain form returns the Ret produced by connection.Send. The Async
 * form returns nothing and hands callback and errorCallback to connection.SendAsync, so results
 * arrive only through those delegates. DeckHandler, FriendPVPHandler, PVPRoomHandler,
 * InstantPVPHandler and RankingPVPHandler keep nothing but the connection given to their
 * constructor, so handlers built on one connection share it and have no call order of their own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen;
using EvtaRel;
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        // --------------------- TestingCard --------------------
        public partial class TestingCardHandler
        {
            /// <summary>
            /// NoInlining stops the JIT from folding a stub into its caller, so each call keeps its
            /// own frame and shows up under its own name in stack traces and profilers. Every
            /// constructor and method below carries the same attribute.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddAsync(CardName cardName, Action<TestingCard_Add.Ret> callback, Action<LogicError> errorCallback)
            {
                // Only the card name goes into the Arg. Nothing is returned here; the Ret or a
                // LogicError can reach the caller only through the two delegates passed on to
                // SendAsync.
                connection.SendAsync<TestingCard_Add.Arg, TestingCard_Add.Ret>("TestingCard", "Add", new TestingCard_Add.Arg(cardName), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingCard_Delete.Ret Delete(CardName cardName)
            {
                // The Ret from connection.Send is handed back unchanged, and this stub checks
                // nothing, so whatever Send yields or throws for a failed call is what the caller
                // sees.
                return connection.Send<TestingCard_Delete.Arg,TestingCard_Delete.Ret>("TestingCard", "Delete", new TestingCard_Delete.Arg(cardName));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DeleteAsync(CardName cardName, Action<TestingCard_Delete.Ret> callback, Action<LogicError> errorCallback)
            {
                // The "TestingCard"/"Delete" pair must match the synchronous Delete above. If one
                // string is edited alone, the two forms reach different remote methods.
                connection.SendAsync<TestingCard_Delete.Arg, TestingCard_Delete.Ret>("TestingCard", "Delete", new TestingCard_Delete.Arg(cardName), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingCard_SetLevel.Ret SetLevel(CardName cardName, int level)
            {
                // The Arg is built positionally as (cardName, level). level is not range-checked
                // here, so SetLevel(card, 0) or a negative level is sent exactly as given.
                return connection.Send<TestingCard_SetLevel.Arg,TestingCard_SetLevel.Ret>("TestingCard", "SetLevel", new TestingCard_SetLevel.Arg(cardName, level));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetLevelAsync(CardName cardName, int level, Action<TestingCard_SetLevel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Same strings and Arg as SetLevel, with the Ret delivered to callback instead of
                // returned.
                connection.SendAsync<TestingCard_SetLevel.Arg, TestingCard_SetLevel.Ret>("TestingCard", "SetLevel", new TestingCard_SetLevel.Arg(cardName, level), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingCard_SetCount.Ret SetCount(CardName cardName, int count)
            {
                // count is forwarded untouched. For example, SetCount(card, 3) builds Arg(card,
                // 3), and this stub applies no lower or upper limit.
                return connection.Send<TestingCard_SetCount.Arg,TestingCard_SetCount.Ret>("TestingCard", "SetCount", new TestingCard_SetCount.Arg(cardName, count));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetCountAsync(CardName cardName, int count, Action<TestingCard_SetCount.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async twin of SetCount. Keep the service string, method string and argument
                // order in step with it.
                connection.SendAsync<TestingCard_SetCount.Arg, TestingCard_SetCount.Ret>("TestingCard", "SetCount", new TestingCard_SetCount.Arg(cardName, count), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingCard_AddMany.Ret AddMany(List<CardName> cardNames, int count)
            {
                // One request carries the whole cardNames list plus a single count, so one round
                // trip covers every listed card. The list reaches the Arg constructor as is, with
                // no null or empty check in this stub.
                return connection.Send<TestingCard_AddMany.Arg,TestingCard_AddMany.Ret>("TestingCard", "AddMany", new TestingCard_AddMany.Arg(cardNames, count));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddManyAsync(List<CardName> cardNames, int count, Action<TestingCard_AddMany.Ret> callback, Action<LogicError> errorCallback)
            {
                // Mirrors AddMany. The same list reference is passed on, so changing the list
                // after this call, while the request may still be pending, is best avoided unless
                // the Arg is known to copy it.
                connection.SendAsync<TestingCard_AddMany.Arg, TestingCard_AddMany.Ret>("TestingCard", "AddMany", new TestingCard_AddMany.Arg(cardNames, count), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingCard_AddAllCard.Ret AddAllCard()
            {
                // There are no inputs, but Send still needs an argument object of the Arg type, so
                // a fresh Arg is created with its empty constructor.
                return connection.Send<TestingCard_AddAllCard.Arg,TestingCard_AddAllCard.Ret>("TestingCard", "AddAllCard", new TestingCard_AddAllCard.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddAllCardAsync(Action<TestingCard_AddAllCard.Ret> callback, Action<LogicError> errorCallback)
            {
                // Parameterless async form. The empty Arg is still required for the generic
                // SendAsync call.
                connection.SendAsync<TestingCard_AddAllCard.Arg, TestingCard_AddAllCard.Ret>("TestingCard", "AddAllCard", new TestingCard_AddAllCard.Arg(), callback, errorCallback);
            }
        }
    
        // --------------------- Deck --------------------
        public class DeckHandler
        {
            /// <summary>
            /// Set only by the constructor and never reassigned in this class, so every Deck
            /// request from one DeckHandler goes through the same connection.
            /// </summary>
            private ISilvervineConnection connection;
            /// <summary>
            /// Stores the connection without a null check. A null connection surfaces only when a
            /// method first calls Send or SendAsync on it, as a NullReferenceException.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public DeckHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Deck_AddDeck.Ret AddDeck(string deckName, LeaderName leaderCard, List<CardName> cards)
            {
                // AddDeck is the only Deck call that takes a deck name together with the leader
                // and card list. The other Deck calls address a deck by an int deckIndex, and this
                // stub returns the Ret without reading it.
                return connection.Send<Deck_AddDeck.Arg,Deck_AddDeck.Ret>("Deck", "AddDeck", new Deck_AddDeck.Arg(deckName, leaderCard, cards));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddDeckAsync(string deckName, LeaderName leaderCard, List<CardName> cards, Action<Deck_AddDeck.Ret> callback, Action<LogicError> errorCallback)
            {
                // Same Arg as AddDeck (deckName, leaderCard, cards), with the outcome routed to
                // callback or errorCallback.
                connection.SendAsync<Deck_AddDeck.Arg, Deck_AddDeck.Ret>("Deck", "AddDeck", new Deck_AddDeck.Arg(deckName, leaderCard, cards), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Deck_DeleteDeck.Ret DeleteDeck(int deckIndex)
            {
                // deckIndex is sent without a bounds check. For example, -1 or an index past the
                // last deck goes out exactly as given.
                return connection.Send<Deck_DeleteDeck.Arg,Deck_DeleteDeck.Ret>("Deck", "DeleteDeck", new Deck_DeleteDeck.Arg(deckIndex));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DeleteDeckAsync(int deckIndex, Action<Deck_DeleteDeck.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async DeleteDeck. It takes the same single deckIndex and the same
                // "Deck"/"DeleteDeck" strings.
                connection.SendAsync<Deck_DeleteDeck.Arg, Deck_DeleteDeck.Ret>("Deck", "DeleteDeck", new Deck_DeleteDeck.Arg(deckIndex), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Deck_ModifyDeck.Ret ModifyDeck(int deckIndex, LeaderName leaderCard, List<CardName> cards)
            {
                // The leader and the full card list for the deck at deckIndex travel in one
                // request. The deck name is not part of ModifyDeck, so a name change goes through
                // Rename.
                return connection.Send<Deck_ModifyDeck.Arg,Deck_ModifyDeck.Ret>("Deck", "ModifyDeck", new Deck_ModifyDeck.Arg(deckIndex, leaderCard, cards));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ModifyDeckAsync(int deckIndex, LeaderName leaderCard, List<CardName> cards, Action<Deck_ModifyDeck.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async ModifyDeck. The argument order (deckIndex, leaderCard, cards) must match
                // the Arg constructor.
                connection.SendAsync<Deck_ModifyDeck.Arg, Deck_ModifyDeck.Ret>("Deck", "ModifyDeck", new Deck_ModifyDeck.Arg(deckIndex, leaderCard, cards), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Deck_Rename.Ret Rename(int deckIndex, string newName)
            {
                // Only the index and the new name are sent. newName is not checked here for null,
                // length or duplicates.
                return connection.Send<Deck_Rename.Arg,Deck_Rename.Ret>("Deck", "Rename", new Deck_Rename.Arg(deckIndex, newName));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RenameAsync(int deckIndex, string newName, Action<Deck_Rename.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async Rename with the same (deckIndex, newName) Arg.
                connection.SendAsync<Deck_Rename.Arg, Deck_Rename.Ret>("Deck", "Rename", new Deck_Rename.Arg(deckIndex, newName), callback, errorCallback);
            }
        }
    
        // --------------------- FriendPVP --------------------
        public class FriendPVPHandler
        {
            /// <summary>
            /// Stored once by the constructor and used by every FriendPVP request. This class has
            /// no other state.
            /// </summary>
            private ISilvervineConnection connection;
            /// <summary>
            /// Keeps the given connection as is; no request is sent during construction.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public FriendPVPHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public FriendPVP_InviteDuel.Ret InviteDuel(DuelType duelType, long targetUserId, string pvpVersion)
            {
                // duelType, targetUserId and pvpVersion go into the Arg in that order. pvpVersion
                // is a plain string passed through untouched, and no version comparison happens in
                // this stub.
                return connection.Send<FriendPVP_InviteDuel.Arg,FriendPVP_InviteDuel.Ret>("FriendPVP", "InviteDuel", new FriendPVP_InviteDuel.Arg(duelType, targetUserId, pvpVersion));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void InviteDuelAsync(DuelType duelType, long targetUserId, string pvpVersion, Action<FriendPVP_InviteDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async InviteDuel. Both forms must build the Arg with the same three values in
                // the same order.
                connection.SendAsync<FriendPVP_InviteDuel.Arg, FriendPVP_InviteDuel.Ret>("FriendPVP", "InviteDuel", new FriendPVP_InviteDuel.Arg(duelType, targetUserId, pvpVersion), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public FriendPVP_AcceptDuel.Ret AcceptDuel(long inviterUserId)
            {
                // The invitation is addressed only by the inviting user's id, which is forwarded
                // as a long with no check.
                return connection.Send<FriendPVP_AcceptDuel.Arg,FriendPVP_AcceptDuel.Ret>("FriendPVP", "AcceptDuel", new FriendPVP_AcceptDuel.Arg(inviterUserId));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AcceptDuelAsync(long inviterUserId, Action<FriendPVP_AcceptDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async AcceptDuel, sending the same inviterUserId.
                connection.SendAsync<FriendPVP_AcceptDuel.Arg, FriendPVP_AcceptDuel.Ret>("FriendPVP", "AcceptDuel", new FriendPVP_AcceptDuel.Arg(inviterUserId), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public FriendPVP_RejectDuel.Ret RejectDuel(long inviterUserId)
            {
                // Takes the same single inviterUserId as AcceptDuel but goes to the "RejectDuel"
                // method.
                return connection.Send<FriendPVP_RejectDuel.Arg,FriendPVP_RejectDuel.Ret>("FriendPVP", "RejectDuel", new FriendPVP_RejectDuel.Arg(inviterUserId));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RejectDuelAsync(long inviterUserId, Action<FriendPVP_RejectDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async RejectDuel. Only the method string separates it from AcceptDuelAsync, so
                // that string must not be mixed up with AcceptDuelAsync's.
                connection.SendAsync<FriendPVP_RejectDuel.Arg, FriendPVP_RejectDuel.Ret>("FriendPVP", "RejectDuel", new FriendPVP_RejectDuel.Arg(inviterUserId), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public FriendPVP_CancelInvitation.Ret CancelInvitation()
            {
                // No parameters are sent, so the request names no invitation; the Arg comes from
                // its empty constructor.
                return connection.Send<FriendPVP_CancelInvitation.Arg,FriendPVP_CancelInvitation.Ret>("FriendPVP", "CancelInvitation", new FriendPVP_CancelInvitation.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CancelInvitationAsync(Action<FriendPVP_CancelInvitation.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async CancelInvitation with an empty Arg.
                connection.SendAsync<FriendPVP_CancelInvitation.Arg, FriendPVP_CancelInvitation.Ret>("FriendPVP", "CancelInvitation", new FriendPVP_CancelInvitation.Arg(), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public FriendPVP_FinishDuel.Ret FinishDuel()
            {
                // Unlike the InstantPVP and RankingPVP FinishDuel calls, this one sends no
                // DuelFinishRecord; its Arg is empty.
                return connection.Send<FriendPVP_FinishDuel.Arg,FriendPVP_FinishDuel.Ret>("FriendPVP", "FinishDuel", new FriendPVP_FinishDuel.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void FinishDuelAsync(Action<FriendPVP_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async FriendPVP FinishDuel, also with an empty Arg.
                connection.SendAsync<FriendPVP_FinishDuel.Arg, FriendPVP_FinishDuel.Ret>("FriendPVP", "FinishDuel", new FriendPVP_FinishDuel.Arg(), callback, errorCallback);
            }
        }
    
        // --------------------- PVPRoom --------------------
        public class PVPRoomHandler
        {
            /// <summary>
            /// The only field of PVPRoomHandler, assigned in the constructor and read by each
            /// request method.
            /// </summary>
            private ISilvervineConnection connection;
            /// <summary>
            /// Keeps the given connection as is, without validation.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PVPRoomHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PVPRoom_AddDuelAction.Ret AddDuelAction(string actionName, string action)
            {
                // Both actionName and action are plain strings. Any structured action data must
                // already be turned into a string by the caller, because the stub places the
                // string into the Arg as given.
                return connection.Send<PVPRoom_AddDuelAction.Arg,PVPRoom_AddDuelAction.Ret>("PVPRoom", "AddDuelAction", new PVPRoom_AddDuelAction.Arg(actionName, action));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddDuelActionAsync(string actionName, string action, Action<PVPRoom_AddDuelAction.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async AddDuelAction, with the same (actionName, action) order.
                connection.SendAsync<PVPRoom_AddDuelAction.Arg, PVPRoom_AddDuelAction.Ret>("PVPRoom", "AddDuelAction", new PVPRoom_AddDuelAction.Arg(actionName, action), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PVPRoom_GetDuelExecution.Ret GetDuelExecution(int sn)
            {
                // sn is the only input and is forwarded as an int without checks.
                return connection.Send<PVPRoom_GetDuelExecution.Arg,PVPRoom_GetDuelExecution.Ret>("PVPRoom", "GetDuelExecution", new PVPRoom_GetDuelExecution.Arg(sn));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void GetDuelExecutionAsync(int sn, Action<PVPRoom_GetDuelExecution.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async GetDuelExecution with the same sn.
                connection.SendAsync<PVPRoom_GetDuelExecution.Arg, PVPRoom_GetDuelExecution.Ret>("PVPRoom", "GetDuelExecution", new PVPRoom_GetDuelExecution.Arg(sn), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PVPRoom_ResumeDuel.Ret ResumeDuel()
            {
                // No arguments; sends an empty Arg to "ResumeDuel".
                return connection.Send<PVPRoom_ResumeDuel.Arg,PVPRoom_ResumeDuel.Ret>("PVPRoom", "ResumeDuel", new PVPRoom_ResumeDuel.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResumeDuelAsync(Action<PVPRoom_ResumeDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async ResumeDuel with an empty Arg.
                connection.SendAsync<PVPRoom_ResumeDuel.Arg, PVPRoom_ResumeDuel.Ret>("PVPRoom", "ResumeDuel", new PVPRoom_ResumeDuel.Arg(), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PVPRoom_GetPVPRoomBasicInfo.Ret GetPVPRoomBasicInfo()
            {
                // No arguments; the Ret from Send is returned unchanged.
                return connection.Send<PVPRoom_GetPVPRoomBasicInfo.Arg,PVPRoom_GetPVPRoomBasicInfo.Ret>("PVPRoom", "GetPVPRoomBasicInfo", new PVPRoom_GetPVPRoomBasicInfo.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void GetPVPRoomBasicInfoAsync(Action<PVPRoom_GetPVPRoomBasicInfo.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async GetPVPRoomBasicInfo. The result is available only inside callback.
                connection.SendAsync<PVPRoom_GetPVPRoomBasicInfo.Arg, PVPRoom_GetPVPRoomBasicInfo.Ret>("PVPRoom", "GetPVPRoomBasicInfo", new PVPRoom_GetPVPRoomBasicInfo.Arg(), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PVPRoom_Concede.Ret Concede()
            {
                // No arguments are sent, so the request names no particular duel.
                return connection.Send<PVPRoom_Concede.Arg,PVPRoom_Concede.Ret>("PVPRoom", "Concede", new PVPRoom_Concede.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConcedeAsync(Action<PVPRoom_Concede.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async Concede with an empty Arg.
                connection.SendAsync<PVPRoom_Concede.Arg, PVPRoom_Concede.Ret>("PVPRoom", "Concede", new PVPRoom_Concede.Arg(), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PVPRoom_BeginPlayerTurn.Ret BeginPlayerTurn(long userId, int turn)
            {
                // The Arg order is (userId, turn), and both are sent as given. For example,
                // BeginPlayerTurn(42, 3) builds Arg(42, 3), and the turn value is not validated
                // here.
                return connection.Send<PVPRoom_BeginPlayerTurn.Arg,PVPRoom_BeginPlayerTurn.Ret>("PVPRoom", "BeginPlayerTurn", new PVPRoom_BeginPlayerTurn.Arg(userId, turn));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void BeginPlayerTurnAsync(long userId, int turn, Action<PVPRoom_BeginPlayerTurn.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async BeginPlayerTurn. Keep userId first and turn second to match the Arg
                // constructor.
                connection.SendAsync<PVPRoom_BeginPlayerTurn.Arg, PVPRoom_BeginPlayerTurn.Ret>("PVPRoom", "BeginPlayerTurn", new PVPRoom_BeginPlayerTurn.Arg(userId, turn), callback, errorCallback);
            }
        }
    
        // --------------------- InstantPVP --------------------
        public class InstantPVPHandler
        {
            /// <summary>
            /// The connection all InstantPVP requests use, set only in the constructor.
            /// </summary>
            private ISilvervineConnection connection;
            /// <summary>
            /// Stores the connection; construction sends nothing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public InstantPVPHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public InstantPVP_Wait.Ret Wait(int deckIndex, string pvpVersion)
            {
                // Unlike RankingPVP.Wait, this request carries pvpVersion next to deckIndex. Both
                // are forwarded unchecked.
                return connection.Send<InstantPVP_Wait.Arg,InstantPVP_Wait.Ret>("InstantPVP", "Wait", new InstantPVP_Wait.Arg(deckIndex, pvpVersion));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WaitAsync(int deckIndex, string pvpVersion, Action<InstantPVP_Wait.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async Wait with the same (deckIndex, pvpVersion) Arg.
                connection.SendAsync<InstantPVP_Wait.Arg, InstantPVP_Wait.Ret>("InstantPVP", "Wait", new InstantPVP_Wait.Arg(deckIndex, pvpVersion), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public InstantPVP_Cancel.Ret Cancel()
            {
                // Parameterless request to InstantPVP "Cancel" with an empty Arg.
                return connection.Send<InstantPVP_Cancel.Arg,InstantPVP_Cancel.Ret>("InstantPVP", "Cancel", new InstantPVP_Cancel.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CancelAsync(Action<InstantPVP_Cancel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async Cancel with an empty Arg.
                connection.SendAsync<InstantPVP_Cancel.Arg, InstantPVP_Cancel.Ret>("InstantPVP", "Cancel", new InstantPVP_Cancel.Arg(), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public InstantPVP_Confirm.Ret Confirm()
            {
                // Parameterless request to InstantPVP "Confirm".
                return connection.Send<InstantPVP_Confirm.Arg,InstantPVP_Confirm.Ret>("InstantPVP", "Confirm", new InstantPVP_Confirm.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConfirmAsync(Action<InstantPVP_Confirm.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async Confirm with an empty Arg.
                connection.SendAsync<InstantPVP_Confirm.Arg, InstantPVP_Confirm.Ret>("InstantPVP", "Confirm", new InstantPVP_Confirm.Arg(), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public InstantPVP_FinishDuel.Ret FinishDuel(DuelFinishRecord finishRecord)
            {
                // The caller-built DuelFinishRecord goes into the Arg as the only field, with no
                // inspection here.
                return connection.Send<InstantPVP_FinishDuel.Arg,InstantPVP_FinishDuel.Ret>("InstantPVP", "FinishDuel", new InstantPVP_FinishDuel.Arg(finishRecord));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void FinishDuelAsync(DuelFinishRecord finishRecord, Action<InstantPVP_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async FinishDuel. It passes the same DuelFinishRecord object to the Arg
                // constructor.
                connection.SendAsync<InstantPVP_FinishDuel.Arg, InstantPVP_FinishDuel.Ret>("InstantPVP", "FinishDuel", new InstantPVP_FinishDuel.Arg(finishRecord), callback, errorCallback);
            }
        }
    
        // --------------------- RankingPVP --------------------
        public class RankingPVPHandler
        {
            /// <summary>
            /// The connection used by every RankingPVP request, assigned once in the constructor.
            /// </summary>
            private ISilvervineConnection connection;
            /// <summary>
            /// Stores the connection without a null check.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RankingPVPHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RankingPVP_Wait.Ret Wait(int deckIndex)
            {
                // Only deckIndex is sent. Unlike InstantPVP.Wait, this request has no pvpVersion.
                return connection.Send<RankingPVP_Wait.Arg,RankingPVP_Wait.Ret>("RankingPVP", "Wait", new RankingPVP_Wait.Arg(deckIndex));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WaitAsync(int deckIndex, Action<RankingPVP_Wait.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async RankingPVP Wait with the single deckIndex.
                connection.SendAsync<RankingPVP_Wait.Arg, RankingPVP_Wait.Ret>("RankingPVP", "Wait", new RankingPVP_Wait.Arg(deckIndex), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RankingPVP_Cancel.Ret Cancel()
            {
                // Parameterless request to RankingPVP "Cancel".
                return connection.Send<RankingPVP_Cancel.Arg,RankingPVP_Cancel.Ret>("RankingPVP", "Cancel", new RankingPVP_Cancel.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CancelAsync(Action<RankingPVP_Cancel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async Cancel with an empty Arg.
                connection.SendAsync<RankingPVP_Cancel.Arg, RankingPVP_Cancel.Ret>("RankingPVP", "Cancel", new RankingPVP_Cancel.Arg(), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RankingPVP_Confirm.Ret Confirm()
            {
                // Parameterless request to RankingPVP "Confirm".
                return connection.Send<RankingPVP_Confirm.Arg,RankingPVP_Confirm.Ret>("RankingPVP", "Confirm", new RankingPVP_Confirm.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConfirmAsync(Action<RankingPVP_Confirm.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async Confirm with an empty Arg.
                connection.SendAsync<RankingPVP_Confirm.Arg, RankingPVP_Confirm.Ret>("RankingPVP", "Confirm", new RankingPVP_Confirm.Arg(), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RankingPVP_StartAI.Ret StartAI(int deckIndex)
            {
                // deckIndex is the only input, sent unchecked to the "StartAI" method.
                return connection.Send<RankingPVP_StartAI.Arg,RankingPVP_StartAI.Ret>("RankingPVP", "StartAI", new RankingPVP_StartAI.Arg(deckIndex));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void StartAIAsync(int deckIndex, Action<RankingPVP_StartAI.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async StartAI, sending the same deckIndex.
                connection.SendAsync<RankingPVP_StartAI.Arg, RankingPVP_StartAI.Ret>("RankingPVP", "StartAI", new RankingPVP_StartAI.Arg(deckIndex), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RankingPVP_FinishDuel.Ret FinishDuel(DuelFinishRecord finishRecord)
            {
                // Sends the DuelFinishRecord as given to RankingPVP "FinishDuel". It has the same
                // shape as the InstantPVP call but a different service string.
                return connection.Send<RankingPVP_FinishDuel.Arg,RankingPVP_FinishDuel.Ret>("RankingPVP", "FinishDuel", new RankingPVP_FinishDuel.Arg(finishRecord));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void FinishDuelAsync(DuelFinishRecord finishRecord, Action<RankingPVP_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async FinishDuel. The service string "RankingPVP" is what sets it apart from
                // InstantPVPHandler.FinishDuelAsync.
                connection.SendAsync<RankingPVP_FinishDuel.Arg, RankingPVP_FinishDuel.Ret>("RankingPVP", "FinishDuel", new RankingPVP_FinishDuel.Arg(finishRecord), callback, errorCallback);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RankingPVP_IsInQueue.Ret IsInQueue()
            {
                // No arguments; returns the Ret from Send unchanged.
                return connection.Send<RankingPVP_IsInQueue.Arg,RankingPVP_IsInQueue.Ret>("RankingPVP", "IsInQueue", new RankingPVP_IsInQueue.Arg());
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void IsInQueueAsync(Action<RankingPVP_IsInQueue.Ret> callback, Action<LogicError> errorCallback)
            {
                // Async IsInQueue. The result is only available inside callback.
                connection.SendAsync<RankingPVP_IsInQueue.Arg, RankingPVP_IsInQueue.Ret>("RankingPVP", "IsInQueue", new RankingPVP_IsInQueue.Arg(), callback, errorCallback);
            }
        }
    
        // --------------------- RankingArena --------------------
        public partial class RankingArenaHandler
        {
            /// <summary>
            /// Stored by the constructor below for use by RankingArenaHandler's request methods.
            /// </summary>
            private ISilvervineConnection connection;
            /// <summary>
            /// Stores the connection it is given, without validation.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RankingArenaHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }
        }
    }
}
