/*
 * Test harness for ribbon messages: a dropdown picks a ribbon type, one button queues the input
 * text on it, and another jumps that ribbon one second ahead.
 */
using System;
using System.Collections.Generic;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public partial class RibbonMessageTest : MonoBehaviour
{
	private void Awake()
	{
		List<string> list = new List<string>();
		list.Add(RibbonMessage.Type.RibbonB_1.ToString());
		list.Add(RibbonMessage.Type.RibbonB_2.ToString());
		list.Add(RibbonMessage.Type.RibbonC_1.ToString());
		this.dropDown.ClearOptions();
		this.dropDown.AddOptions(list);
		this.showButton.onClick.AddListener(this.OnRibbonShow);
		this.SkipButton.onClick.AddListener(this.OnRibbonSkip);
	}

	public void OnRibbonShow()
	{
		// The dropdown index becomes a flag bit: index 2 gives 1 << 2 = 4, which is RibbonC_1,
		// matching the option order set in Awake.
		RibbonMessage.Show(this.inputField.text, (RibbonMessage.Type)(1 << this.dropDown.value), null);
	}

	private void OnRibbonSkip()
	{
		RibbonMessage.Get((RibbonMessage.Type)(1 << this.dropDown.value)).JumpTime(1f);
	}
}
