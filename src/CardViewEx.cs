/*
 * Adds extension methods to card views. The first toggles the rarity border and info group, but
 * only on CardViewLayout. The others run a per-frame chore that flips a card to its back side
 * whenever its face points away from the camera. A static dictionary keeps at most one running
 * chore per card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvezo;
using IxmeZa;
using ZenviRen;
using EvtaRel.Data;
using ZenviRen.Data;
using static ZenviRen.Data.DB;


public static class CardViewEx
{
    #region Visible

    public static void SetVisibleCardInfo(this CardView cardView, bool enable)
	{
		switch (cardView)
		{
		case CardViewLayout _:
			cardView.transform.FindChildByPath("Groups/BackGroup/RarityBorder_Character").SetActive(enable);
			cardView.transform.FindChildByPath("Groups/InfoGroup").SetActive(enable);
			break;

		default:
			Debug.LogWarning("SetVisibleCardInfo Not supported. This CardView is not a CardViewLayout.");
			break;
		}
	}

    /// <summary>
    /// Shared by all cards. An entry is removed by DisableAutoFlip or by the chore itself once its
    /// card is destroyed.
    /// </summary>
    static Dictionary<CardView, Chore> cardViewFlipChores = new Dictionary<CardView, Chore>();

    public static void EnableAutoFlip(this CardView cardView, Camera targetCamera = null)
    {
        if (!cardView)
            return;

        // Cancelling any existing chore first keeps Dictionary.Add from throwing on a duplicate
        // key.
        DisableAutoFlip(cardView);

        // With no explicit camera, the root canvas's world camera is used. If that is still null,
        // the loop only syncs the ability tag.
        if (targetCamera == null)
        {
            var canvas = cardView.transform.GetComponentInParent<Canvas>();
            if (canvas)
                targetCamera = canvas.rootCanvas.worldCamera;
        }
        cardViewFlipChores.Add(cardView, Chore.Execute(CardViewAutoFlipChore(cardView, targetCamera)));
    }
    public static void DisableAutoFlip(this CardView cardView)
    {
        if (cardViewFlipChores.ContainsKey(cardView))
            cardViewFlipChores[cardView].Cancel();
        cardViewFlipChores.Remove(cardView);
    }

    static IEnumerator CardViewAutoFlipChore(CardView cardView, Camera targetCamera)
    {
        var cardTransform = (RectTransform)cardView.transform;
        var worldCorners = new Vector3[4];
        var cardImage = cardView as CardViewImage;

        while (true)
        {
            if (cardView.IsDestroyed())
                break;

            if (targetCamera)
            {
                // Corners run bottom-left, top-left, top-right, bottom-right. For a unit card
                // facing the camera, a=(0,1,0) and b=(1,1,0), so normal=(0,0,-1). With forward
                // (0,0,1) the dot is -1 and the front shows. Rotate the card 180° about y and the
                // dot becomes +1, so the back shows.
                cardTransform.GetWorldCorners(worldCorners);
                var a = worldCorners[1] - worldCorners[0];
                var b = worldCorners[2] - worldCorners[0];
                var normal = Vector3.Cross(a, b);
                if (Vector3.Dot(targetCamera.transform.forward, normal) > 0f)
                {
                    // The value is assigned only on change, so the setter is not called every
                    // frame.
                    if (!cardView.IsBackSide)
                        cardView.IsBackSide = true;
                }
                else
                {
                    if (cardView.IsBackSide)
                        cardView.IsBackSide = false;
                }
            }

            if (cardImage != null)
                cardImage.SetEnableAbilityTag(!cardView.IsBackSide);

            yield return WaitFor.Update();
        }

        // Reached only after destruction, so the chore removes its own entry.
        cardViewFlipChores.Remove(cardView);
    }

    #endregion
}
