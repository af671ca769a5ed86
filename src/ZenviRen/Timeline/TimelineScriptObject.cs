/*
 * Playable behaviour that links itself to the PlayableDirector on an owner object. Initialize
 * reads the director, gets or adds a PlayableDirectorHelper on that same object, marks itself
 * active, stores the helper and registers itself with it. Director and Helper hold nothing until
 * Initialize has run.
 */
using System.Diagnostics;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;
using ZenviRen.Presentation;


namespace ZenviRen.Timeline
{
    public class TimelineScriptObject : PlayableBehaviour
    {
        /// <summary>
        /// Hiding the backing fields from the debugger leaves only the Active and Director
        /// properties visible while debugging.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool                    active;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PlayableDirector        director;


        public bool Active
        {
            get{ return active; }
            set{ active = value; }
        }
        public PlayableDirector Director
        {
            get{ return director; }
            set{ director = value; }
        }
        public PlayableDirectorHelper Helper
        {
            get; set;
        }


        public void Initialize(GameObject owner)
        {
            // This local holds the helper component, not the PlayableDirector kept in the director
            // field.
            PlayableDirectorHelper director;


            // GetComponent gives null when the owner has no PlayableDirector; Initialize still
            // goes on to add the helper and register.
            Director = owner.GetComponent<PlayableDirector>();
            director = owner.GetOrAddComponent<PlayableDirectorHelper>();
            Active = true;
            Helper = director;
            
            director.AddTimelineObject(this);
        }
    }
}
