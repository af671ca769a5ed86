/*
 * Measures elapsed time against a duration by summing Time.deltaTime on each Update call, and
 * exposes the ratio as Progress. Complete fires OnComplete once per Start, whether the end is
 * reached by time or Complete is called early.
 */
using System;
using UnityEngine;


namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public class UpdatingTweener
    {
        float duration = default;
        float currentTime = default;
        
        public float Progress       { get; private set; }   = default;
        public bool  IsTweening     { get; private set; }   = default;
        public bool  IsPaused       { get; private set; }   = default;
        public bool  IsCompleted    { get; private set; }   = default;
        
        public Action OnComplete   { get; set; }           = default;
        
        
        
        /// <summary>
        /// Keeps any OnComplete set earlier; only the two-argument overload replaces it.
        /// </summary>
        public void Start( float duration )
        {
            this.duration = duration;
            
            Activate();
        }
        
        public void Start( float duration, Action onComplete )
        {
            OnComplete = onComplete;
            
            Start( duration );
        }

        /// <summary>
        /// There is no IsTweening check, so calls after the end keep adding time and reach
        /// Complete, which returns at once.
        /// </summary>
        public void Update()
        {
            if( IsPaused )
                return;
            
            DoProgress();

            if( currentTime >= duration )
                Complete();
        }



        void DoProgress()
        {
            currentTime += Time.deltaTime;
            // Progress is not clamped and can pass 1; a zero duration gives 1 and completes on the
            // first Update.
            Progress = duration is 0.0f ? 1.0f : currentTime / duration;
        }
        
        public void Pause()     => IsPaused = true;
        public void Resume()    => IsPaused = false;



        void Activate()
        {
            currentTime = 0.0f;
            
            IsTweening  = true;
            IsPaused    = false;
            IsCompleted = false;
        }

        public void Complete()
        {
            if( IsCompleted )
                return;
            
            IsTweening  = false;
            IsCompleted = true;
            
            OnComplete?.Invoke();
        }
    }
}
