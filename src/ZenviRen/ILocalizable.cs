/*
 * Contract for objects that hand over their localizable texts as a list.
 */
using System.Collections.Generic;

namespace ZenviRen
{
	public interface ILocalizable
	{
		List<LocalizableText> GetLocalizableTexts();
	}
}
