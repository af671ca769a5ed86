using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;

namespace ZenviRen.CardGetScene
{
	/// <summary>
	/// The parts of the card-get scene and the card being shown.
	/// </summary>
	public partial class CardGetPresentation
	{
		[SerializeField] private PlayableDirectorHelper mainTimeline;
		// Blocks touches until the timeline fires DisableInputBlock.
		[SerializeField] private GameObject inputBlock;
		// The black cover faded in before the detail card opens.
		[SerializeField] private Image transition;
		[SerializeField] private Image characterImage;
		[SerializeField] private Image characterMask1;
		[SerializeField] private Image characterMask2;
		[SerializeField] private Image characterMask3;

		private string cardName;
		/// <summary>
		/// True between Setup and StartPresentation.
		/// </summary>
		private bool isSetup;
		private GameObject card;

		private Sprite characterSprite;
		private Vector2 characterOffset;
		private Vector2 characterScale;

		private GameObject fxProCamera;
		private FxPro fxProInstance;
	}
}
