using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;

namespace ZenviRen.CardLevelUpScene
{
	/// <summary>
	/// The parts of the card level-up scene, and the levels and stats the presentation counts
	/// between.
	/// </summary>
	public partial class CardLevelUpPresentation
	{
		// The presentation's own camera; the main camera is switched off while it plays.
		[SerializeField] private Camera cam;
		// The card canvas that renders the detail card into the "RT" render texture.
		[SerializeField] private GameObject cardCanvas;
		// The image that keeps the card as it was before the level-up.
		[SerializeField] private GameObject dummy;
		[SerializeField] private PlayableDirectorHelper directorHelper;

		private Camera gameCamera;
		private GameObject detailCard;
		private GameObject upgradeTop;
		private UpgradeDifferenceIndicator upgradeTopIndicator;
		private ExpIndicator expIndicator;
		private Text attackText;
		private Text healthText;
		private Button inputBlock;
		private Text proceedText;
		private Tween proceedBlinkTween;

		private EvtaRel.Data.CardData cardData;
		private int beforeCardLevel;
		private int afterCardLevel;
		private int beforeHealth;
		private int afterHealth;
		private int beforeAttack;
		private int afterAttack;
		private int beforeUserLevel;
		private int beforeUserValue;
		private int rewardExp;
		/// <summary>
		/// True between Setup and StartPresentation.
		/// </summary>
		private bool isSetup;
	}
}
