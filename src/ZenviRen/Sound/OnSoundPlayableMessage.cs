/*
 * Message that names a sound group to play, with its delay and sound type; Lane starts at Center
 * unless the sender sets it.
 */
using UnityEngine;
using UnityEngine.Events;

using Melvezo;

using ZenviRen.UI;

using EvtaRel;
using EvtaRel.Data;
using static ZenviRen.Data.DB;


namespace ZenviRen.Sound
{
    public class OnSoundPlayableMessage : Melvezo.MessageBase
    {
        public string SoundGroupName;
        public float Delay;
        public MusicLane Lane = MusicLane.Center;
        public SoundType SType;
    }
}
