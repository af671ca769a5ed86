using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;

namespace ZenviRen.PVPEntranceScene
{
    public partial class LeaderContainer
    {
        // The leader figure; its CharacterImage children get the leader sprite.
        [SerializeField] private GameObject CharacterSet;
        // The upper name line, and the leader (or player nickname) line.
        [SerializeField] private Text NameText;
        [SerializeField] private Text LeaderNameText;

        private string leaderName;
        private bool isMine;
        private Sprite leaderSprite;
        private EntranceData entranceData;
    }
}
