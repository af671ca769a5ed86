/*
 * Shows a tier and score on one of two child displays. The "Arena" state selector shows a tier
 * icon with a display name and score. The "RankPVP" object shows only a one-based tier number.
 * Awake must run before any initializer, because each one reads the children cached there.
 */
using System.Linq;
using UnityEngine;
using Melvezo;
using ZenviRen;
using ZenviRen.UI.StateSelector;
using ZenviRen.Localization;
using ZenviRen.Data;

namespace ZenviRen.PVPEntranceScene
{
	using static ZenviRen.Data.DB;
	class Tier : MVUIPartBehaviour
	{
		StateSelector_V3 challengeTierSelector;
		GameObject rankPVP;

    protected override void Awake()
    {
			challengeTierSelector = gameObject.FindChildByName<StateSelector_V3>("Arena");
			base.Awake();

			rankPVP = gameObject.FindChildByName("RankPVP");
    }

		public void InitializeChallenge(string tier, int score)
		{
			var tierData = AdvancedArenaDataRepository.GetTierData(tier);
			// An unknown tier falls back to the first tier in the repository; First throws if the
			// repository is empty.
			if(tierData == null)
				tierData = AdvancedArenaDataRepository.GetAllTierData().First();

			challengeTierSelector.SetActive(true);
			challengeTierSelector.Set(tierData.Icon);
			var textTranslator = challengeTierSelector.GetComponentInChildren<TextTranslator>();
			textTranslator.SetStringFormatArgs(tierData.DisplayName, score);
			textTranslator.ApplyTranslate();
		}

    public void InitializeRankPVP(string tier, int score)
    {
			// The PVP tier table is checked first, so a tier found in both tables uses the numeric
			// view; a tier found in neither changes nothing.
			if(PVPTierDataRepository.Find(tier) != null) {
				InitializeArena(tier, score);
			}
			else if(CompetitiveArenaDataRepository.Find(tier) != null) {
				InitializeRankingArena(tier, score);
			}
    }

    void InitializeArena(string tier, int score)
    {
			PVPTierData tierData = null;
			if(tier == null)
				tierData = PVPTierDataRepository.Find(0);
			else
				tierData = PVPTierDataRepository.Find(tier);

			challengeTierSelector.SetActive(false);
			rankPVP.SetActive(true);
			var currentTier = rankPVP.GetComponentInChildren<TextTranslator>();
			// Index is shifted so index 0 displays as 1; score is not shown in this view.
			currentTier.SetStringFormatArgs(tierData.Index + 1);
			currentTier.ApplyTranslate();
		}

		void InitializeRankingArena(string tier, int score)
		{
			// Hides the numeric view so only the icon selector is visible.
			rankPVP.SetActive(false);
			challengeTierSelector.SetActive(true);
			CompetitiveArenaData tierData = null;
			if(tier == null)
				tierData = CompetitiveArenaDataRepository.Find(0);
			else
				tierData = CompetitiveArenaDataRepository.Find(tier);

			challengeTierSelector.Set(tierData.Icon);
			var textTranslator = challengeTierSelector.GetComponentInChildren<TextTranslator>();
			textTranslator.SetStringFormatArgs(tierData.DisplayName, score);
			textTranslator.ApplyTranslate();

		}
	}
}
