/*
 * A shot whose constructor adds no messages and does not advance duration.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class PostBattlelineAttackShot : PresentationShotBase
    {        
        public PostBattlelineAttackShot()
        {
        }
    }
}
