/*
 * Two mutable static settings shared by cutscene code: a localize key prefix, which is null until
 * it is set, and a default language, which is English until it is set.
 */
using ZenviRen.Localization;

namespace ZenviRen.Cutscene.Take
{
	public static class CutsceneValues
	{
		public static string LocalizeKeyPrefix;
		public static Language DefaultLanguage;
	}
}
