using UnityEngine;
using UnityEngine.UI;

public partial class RibbonMessageTest
{
	// Test panel controls: the text to show, the ribbon kind, and the show / skip buttons.
	[SerializeField] private InputField inputField;
	[SerializeField] private Dropdown dropDown;
	[SerializeField] private Button showButton;
	[SerializeField] private Button SkipButton;
}
