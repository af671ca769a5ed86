using UnityEngine;

using Melvezo;

using ZenviRen.Sound;
using ZenviRen.Data.MaterialData;

using EvtaRel.Renderer;
using Melvezo.Core.Rendering;
using Melvezo.Core.Resource;
using EvtaRel.DB;

using ZenviRen.Data.DB;

public partial class SoundSceneController : Module
{
    public override void OnRegistered()
    {
        // Keeps the audio root alive across scene loads so sounds playing now are not cut off when
        // the scene changes.
        DontDestroyOnLoad(soundRoot);
    }
}
