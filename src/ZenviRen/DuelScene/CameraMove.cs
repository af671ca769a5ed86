/*
 * Plays a timeline on the scene object named "GameCamera" through a PlayableDirectorHelper that
 * Awake finds or adds. Play looks up the camera by name on every call, binds it to track 0, resets
 * and then starts. PlayDebug exposes this as an inspector button that is only enabled in play
 * mode.
 */
using ZenviRen.Presentation;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
    public partial class CameraMove : MonoBehaviour
    {
        private ZenviRen.Presentation.PlayableDirectorHelper helper;

        void Awake()
        {
            helper = this.GetOrAddComponent<PlayableDirectorHelper>();
        }

        void Play()
        {
            GameObject gameCamera = GameObject.Find("GameCamera");
            helper.SetGenericBinding(0, gameCamera);
            helper.Reset();
            helper.Play();
        }

        [Button(ButtonSizes.Medium)]
        [DisableInEditorMode]
        void PlayDebug()
        {
            Play();
        }
    }
}
