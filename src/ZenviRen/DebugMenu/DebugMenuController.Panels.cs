using UnityEngine;

namespace ZenviRen.DebugMenu
{
    /// <summary>
    /// The duel debug panel made from the DuelDebug prefab and its sub-menus, found by name in
    /// OnRegistered.
    /// </summary>
    public partial class DebugMenuController
    {
        private GameObject duelDebugPrefab;
        private GameObject duelDebug;
        private GameObject debugMenu;
        private GameObject debugPanel;
        private GameObject scrollView;
        private GameObject characterSearch;
        private GameObject changeAIMode;
        private GameObject changeIngameState;
        private GameObject changeFieldState;
        private GameObject changeIngamePlayerState;
    }
}
