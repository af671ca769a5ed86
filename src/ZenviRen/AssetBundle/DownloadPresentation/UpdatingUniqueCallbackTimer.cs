/*
 * Runs a callback once a duration has elapsed, counting Time.deltaTime on each Update call while
 * ticking. Update stops counting once completed, and Start resets the time and replaces the
 * callback.
 */
using System;
using UnityEngine;


namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public class UpdatingUniqueCallbackTimer
    {
        float duration      = default;
        public bool IsTicking   { get; private set; }   = default;
        public bool IsCompleted { get; private set; }   = default;
        
        Action onComplete   = default;
        float currentTime   = default;



        public void Start( float duration, Action onComplete )
        {
            this.duration   = duration;
            this.onComplete = onComplete;
            
            ActivateTimer();
        }
        


        public void Update()
        {
            if( ! IsTicking )
                return;
            
            currentTime += Time.deltaTime;
            if( currentTime >= duration )
                Complete();
        }



        /// <summary>
        /// Finishes early only while ticking, so an idle or finished timer does not run the
        /// callback again.
        /// </summary>
        public void SkipAndComplete()
        {
            if( IsTicking )
                Complete();
        }
        
        
        
        void ActivateTimer()
        {
            currentTime = 0.0f;
            IsTicking   = true;
            IsCompleted = false;
        }

        /// <summary>
        /// Unlike SkipAndComplete, this has no ticking check, so each direct call invokes the
        /// callback.
        /// </summary>
        public void Complete()
        {
            IsTicking   = false;
            IsCompleted = true;
            
            onComplete?.Invoke();
        }
    }
}
