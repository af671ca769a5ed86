/*
 * Shows a card layout with a small and a large character box that display the same figure sprite,
 * plus a nested stage layout that shows the same card. OnInitialize binds scene children by path
 * and must run before the setters below are used. Set fills the base layout, then places the boxes
 * using per-card offset data (scale, anchored position, background color), then forwards the card
 * to the nested layout. GetOffsetData does the reverse and captures the boxes' current state as a
 * new offset record.
 */
using UnityEngine;
using UnityEngine.UI;

using Melvezo;

using IxmeZa;
using ZenviRen;
using ZenviRen.AssetBundle;
using EvtaRel.Data;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

[ExecuteInEditMode]
public class CardViewEtcLayout : CardViewLayout
{
	private Color backgroundColor = Color.white;
	protected Image SmallBoxCharacter;
	protected Image LargeBoxCharacter;
	protected Image SmallBoxBackground;
	protected Image LargeBoxBackground;

	protected CardViewLayout StageCharacterLayout;
			
	public CardViewLayout StageLayout { get { return StageCharacterLayout; } }
	public RectTransform SmallCharacterRect { get { return SmallBoxCharacter.rectTransform; } }
	public RectTransform LargeCharacterRect { get { return LargeBoxCharacter.rectTransform; } }
	public Color BackgroundColor
	{
		get{ return backgroundColor; }
		// Both box backgrounds always get the same color, so they need to be bound by OnInitialize
		// before this setter runs.
		set	{ backgroundColor = value; SmallBoxBackground.color = backgroundColor; LargeBoxBackground.color = backgroundColor; }
	}
	

	public override CardViewType ViewType { get { return CardViewType.Leader; } }

	protected override void OnInitialize()
	{
		this.SceneObject("Character", 				out CharacterImage);
		this.SceneObject("Character", 				out CharacterResize);
		this.SceneObject("Background",				out BackgroundImage);
		this.SceneObject("Background",				out BackgroundResize);
		this.SceneObject<Transform>("FxRoot",		out FxRoot);
		this.SceneObject<CardViewLayout>("CampainStageScrollItem/Button/CharacterMask/CARD_Leader", out StageCharacterLayout);
		this.Asset("Prefabs/UI/Card/CARD_Leader_FX",	ref FxPrefab);

		this.SceneObject("SmallCharacterBox/Mask/Figure", out SmallBoxCharacter);
		this.SceneObject("LargeCharacterBox/Mask/Figure", out LargeBoxCharacter);
		this.SceneObject("SmallCharacterBox/Back", out SmallBoxBackground);
		this.SceneObject("LargeCharacterBox/Back", out LargeBoxBackground);
	}

	/// <summary>
	/// base.Set must run first because it sets Data, and UpdateCharacterBox reads Data.name. The
	/// third parameter is not passed to base.Set or to the nested layout.
	/// </summary>
	public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
	{
		base.Set(data, level);
		UpdateCharacterBox();
		StageCharacterLayout.Set(data, level);
	}

	private void UpdateCharacterBox()
	{
		// The offset record is looked up by card name and supplies the scale, position and color
		// applied below.
		var offsetData = DB.CardDataRepository.FindCharacterBoxOffsetData(Data.name);

		// A non-empty tempImage takes priority over the card name as the sprite key, and both
		// boxes load the same sprite.
		if (!Data.tempImage.IsNullOrEmpty())
		{
			SmallBoxCharacter.sprite = AssetBundleManager.LoadCardAsset<Sprite>(Data.tempImage, "character");
			LargeBoxCharacter.sprite = AssetBundleManager.LoadCardAsset<Sprite>(Data.tempImage, "character");
		}
		else
		{
			SmallBoxCharacter.sprite = AssetBundleManager.LoadCardAsset<Sprite>(Data.name, "character");
			LargeBoxCharacter.sprite = AssetBundleManager.LoadCardAsset<Sprite>(Data.name, "character");
		}

		// Both figures are first resized to one fixed height, so the offset scales below act on a
		// common base size.
		SmallBoxCharacter.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
		LargeBoxCharacter.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);

		SmallCharacterRect.localScale = offsetData.CharacterSmallScale.ToVector3();
		LargeCharacterRect.localScale = offsetData.CharacterLargeScale.ToVector3();

		SmallBoxCharacter.rectTransform.anchoredPosition = offsetData.FigurePositionSmall;

		LargeBoxCharacter.rectTransform.anchoredPosition = offsetData.FigurePositionLarge;
		BackgroundColor			 = offsetData.BackgroundColor;

	}
	
	/// <summary>
	/// Builds the record from the live rect state, passing large before small, so that manual
	/// adjustments (the component also runs in edit mode) can be read back out.
	/// </summary>
	public CharacterBoxOffsetData GetOffsetData()
	{
		return new CharacterBoxOffsetData(Data.name, LargeCharacterRect.anchoredPosition, SmallCharacterRect.anchoredPosition, BackgroundColor, LargeCharacterRect.localScale, SmallCharacterRect.localScale);
	}
}
