/*
 * The constructor records nothing, leaving an empty shot with zero added duration.
 */
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
	public class EnhanceAttackAndHpShot : PresentationShotBase
	{
		public EnhanceAttackAndHpShot(int cardId, int hpEnhance, int attackEnhance)
		{
		}
    }
}
