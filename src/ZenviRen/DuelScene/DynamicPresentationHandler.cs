using System;
using System.Collections.Generic;
using ZenviRen.Presentation;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Owns every live dynamic handler; each removes itself from this list when destroyed.
    /// </summary>
    public class DynamicPresentationHandler
    {
        private readonly List<DynamicHandlerBase> handlers = new List<DynamicHandlerBase>();

        private void RegisterHandler(DynamicHandlerBase dHandler)
        {
            dHandler.Initialize(handlers);
        }

        public void SetSlotPresentationAroundCharacter(int targetCardID, Func<Slot, GameObject> onEffectPlay, Action<GameObject> onEffectRemove)
        {
            RegisterHandler(new SlotPresentationAroundCharacterHandler(targetCardID, onEffectPlay, onEffectRemove));
        }

        public void SetBattleLineAttackInterrupt(int cardID, float duration, InterruptTiming timing, Action onAttack)
        {
            RegisterHandler(new BattleLineAttackInterruptHandler(cardID, onAttack, duration, timing));
        }

        public void SetIgnoreDamageShakeRequest(int cardID)
        {
            RegisterHandler(new IgnoreDamageShakeRequestHandler(cardID));
        }

        /// <summary>
        /// Default expiry is five game seconds; the handler drops itself if no message of type T
        /// arrives by then.
        /// </summary>
        public void SetExpiringMessageHandler<T>(Action<T> onMessage, float expireTime = 5f)
            where T : PresentationMessageBase
        {
            RegisterHandler(new ExpiringMessageHandler<T>(onMessage, expireTime));
        }
    }

    /// <summary>
    /// Reacts to the first T message at most once, then removes itself; the watchdog removes it
    /// otherwise.
    /// </summary>
    public class ExpiringMessageHandler<T> : DynamicHandlerBase
    {
        private Melvezo.Chore watchDog;
        private Action<T> onMessage;

        public ExpiringMessageHandler(Action<T> action, float expireTime)
        {
            watchDog = Chore.Execute(WatchDogChore(expireTime));
            onMessage = action;
        }

        private System.Collections.IEnumerator WatchDogChore(float expireTime)
        {
            yield return WaitFor.GameSeconds(expireTime);
            Destroy();
        }

        [Handler]
        private void OnHandle(T msg)
        {
            // Cancel the watchdog first so it cannot call Destroy a second time after this one.
            watchDog.SafeCancel();
            onMessage(msg);
            Destroy();
        }
    }
}
