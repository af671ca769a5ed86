/*
 * Object references to the own and opponent player HUDs, neither tagged with a scene path.
 */
using UnityEngine;

namespace ZenviRen.PVPEntranceScene
{
    public partial class HUD
    {
        private GameObject myPlayerHUD;
        private GameObject opponentPlayerHUD;
    }
}
