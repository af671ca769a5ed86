using EvtaRel;
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.PVPEntranceScene;

public partial class NewEntranceModule
{
    /// <summary>
    /// The room's player letters: A is the first player, B the second.
    /// </summary>
    private static class PlayerType
    {
        public const PlayerNo A = PlayerNo.Player1;
        public const PlayerNo B = PlayerNo.Player2;
    }

    /// <summary>
    /// The instantiated entrance prefab ("EntranceRoot").
    /// </summary>
    private GameObject root;
    private GameObject entranceCamera;
    private GameObject duelSceneCamera;
    private GameObject myPlayerHUD;
    private GameObject oppPlayerHUD;
    private GameObject slotLayer;
    private PlayableDirectorHelper directorHelper;
    private PlayableDirectorHelper slotEffectDirectorHelper;
    private LeaderContainer myLeaderContainer;
    private LeaderContainer oppLeaderContainer;
}
