/*
 * Inspector buttons, enabled only in play mode, that dispatch a PVPEntranceStart message with no
 * duel or scene parameters to start the entrance scene for testing. StartEntranceScene first looks
 * for a registered SoundModule. When none exists, it runs the sound-scene load as a chore,
 * dispatches from its completion callback and returns, so only one message goes out.
 * StartEntranceSceneDelayed sets DelayedStartDebug and dispatches at once, without the sound
 * check.
 */
using ZenviRen.DebugMenu;
using static ZenviRen.PVPEntranceScene.EntranceMessage;
using ZenviRen.Sound;
using Sirenix.OdinInspector;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ZenviRen.PVPEntranceScene
{
    public class EntranceEditor : MonoBehaviour
    {
        [DisableInEditorMode, Button(ButtonSizes.Large)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void StartEntranceScene()
        {
            if (Melvezo.GameSystem.FindModule<SoundModule>() == null)
            {
                Melvezo.Chore.Execute(
                    DebugMenuController.LoadSoundScene(() =>
                    {
                        PVPEntranceStart loadedBroadcast = new PVPEntranceStart();
                        loadedBroadcast.DuelSceneParameter = null;
                        loadedBroadcast.DuelParameter = null;
                        loadedBroadcast.DelayedStartDebug = false;
                        loadedBroadcast.Dispatch();
                    }));
                return;
            }

            PVPEntranceStart toBroadcast = new PVPEntranceStart();
            toBroadcast.DuelSceneParameter = null;
            toBroadcast.DuelParameter = null;
            toBroadcast.DelayedStartDebug = false;
            toBroadcast.Dispatch();
        }

        [DisableInEditorMode, Button(ButtonSizes.Large)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void StartEntranceSceneDelayed()
        {
            PVPEntranceStart toBroadcast = new PVPEntranceStart();
            toBroadcast.DuelSceneParameter = null;
            toBroadcast.DuelParameter = null; 
            // Apart from skipping the sound check, this flag is the only thing that differs from
            // StartEntranceScene.
            toBroadcast.DelayedStartDebug = true;
            toBroadcast.Dispatch();
        }
    }
}
