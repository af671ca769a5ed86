/*
 * Copies this object's Text into every Text in textList. It runs on enable and whenever the main
 * Text marks its vertices dirty, after any TextTranslator on the object applies its translation.
 */
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	public partial class TextSynchronization : UIBehaviour
	{
		private TextTranslator textTranslator;
		[SerializeField]
		private Text[] textList = default;
		private Text mainText = default;
		
		protected override void Awake()
		{
			base.Awake();

			mainText = GetComponent<Text>();

			textTranslator = GetComponent<TextTranslator>();

			// Hooking the dirty-vertices callback keeps the copies in step with later changes to
			// the main text.
			mainText.RegisterDirtyVerticesCallback(() => { RefreshText(); });
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			RefreshText();
		}

		private void RefreshText()
		{
			if (textTranslator != null)
			{
				textTranslator.ApplyTranslate();
			}
			
			foreach (var text in textList)
			{
				text.CheckDefaultFont().text = mainText.text;
			}
		}
	}
}
