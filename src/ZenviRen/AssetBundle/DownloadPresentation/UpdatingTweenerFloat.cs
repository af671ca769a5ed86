/*
 * Turns the tweener's Progress into a value between a start and an end. Mathf.Lerp clamps its
 * factor, so Progress past 1 still yields the end value; going from 1 to 0 over 0.5 seconds, 0.25
 * seconds in gives 0.5.
 */
using UnityEngine;


namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public class UpdatingTweenerFloat
    {
        public UpdatingTweener Tweener  { get; private set; }   = default;
        public float Value              { get; private set; }   = default;
        
        float startValue = default, endValue = default;
        
        
        
        public UpdatingTweenerFloat()   => 
            Tweener = new UpdatingTweener();



        public void Start( float startValue, float endValue, float duration )
        {
            this.startValue = startValue;
            this.endValue   = endValue;
            
            Tweener.Start( duration );
            Value = startValue;
        }
        
        

        public void Update()
        {
            Tweener.Update();
            Value = Mathf.Lerp( startValue, endValue, Tweener.Progress );
        }
    }
}
