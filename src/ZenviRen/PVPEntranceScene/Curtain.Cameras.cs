/*
 * Camera objects of the entrance scene and the duel scene.
 */
using Melvezo;
using UnityEngine;

namespace ZenviRen.PVPEntranceScene
{
    public partial class Curtain
    {
        [Melvezo.SceneObject("EntranceRoot/EntranceCamera")]
        private GameObject entranceSceneCamera;
        /// <summary>
        /// Has no scene path tag, unlike the entrance camera.
        /// </summary>
        private GameObject duelSceneCamera;
    }
}
