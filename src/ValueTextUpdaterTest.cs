/*
 * A test harness that parses a starting integer from one UI text, sends it to the value updater
 * with the money-count sound, and adds a second parsed integer on each Play call.
 */
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.Sound;
using System.Runtime.CompilerServices;
using UnityEngine;
using UI_Text = UnityEngine.UI.Text;

public class ValueTextUpdaterTest : MonoBehaviour
{
	[SerializeField] UI_Text startValue = null;
	[SerializeField] UI_Text addValue = null;
	[SerializeField] ValueTextUpdater updater = null;

	int currentValue = 0;

    [MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
	{
		Init();
	}

	[ContextMenu("Init")]
    [MethodImpl(MethodImplOptions.NoInlining)]
		public void Init()
	{
        currentValue = int.Parse(startValue.text);
        updater.UpdateValue(currentValue, UISound.MoneyCount);
	}

	[ContextMenu("Play")]
    [MethodImpl(MethodImplOptions.NoInlining)]
		public void Play()
	{
		// The total accumulates across calls, so with start 100 and add 25, two Play calls send
		// 125 then 150. int.Parse throws on non-integer text, and the total is then left
		// unchanged.
		currentValue += int.Parse(addValue.text);
		updater.UpdateValue(currentValue, UISound.MoneyCount);
	}
}
