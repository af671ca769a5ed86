/*
 * Lists four cutscene kinds: world-map, battlefield and general dialogue, plus continue.
 */
namespace EvtaRel
{
	public enum CutsceneType
	{
		WorldmapDialogue,
		BattlefieldDialogue,
		Continue,
		GeneralDialogue
	}
}
