/*
 * Keeps soundRoot alive across scene loads by marking it DontDestroyOnLoad once the module is
 * registered.
 */
using UnityEngine;

using Melvezo;

using ZenviRen.Sound;


using static ZenviRen.Data.DB;

public partial class SoundSceneController : Module
{
    public override void OnRegistered()
    {
        UnityEngine.Object.DontDestroyOnLoad(soundRoot);
    }
}
