/*
 * UI sound cues such as buy, cancel, click, confirm and popup.
 */
namespace ZenviRen.Sound
{
	public enum UISound
	{
		Buy,
		Cancel,
		CheckboxDown,
		CheckboxUp,
		Click,
		Confirm,
		Drag,
		MoneyCount,
		Popup
	}
}
