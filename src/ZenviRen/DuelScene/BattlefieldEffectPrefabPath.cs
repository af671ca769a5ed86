/*
 * Maps a battlefield effect type to a front effect prefab path and a background effect prefab
 * path, fixed once when the object is built.
 */
namespace ZenviRen.DuelScene
{
	internal class BattlefieldEffectPrefabPath
	{
		public string FrontEffectPrefabPath { get; private set; }

		public string BackgroundEffectPrefabPath { get; private set; }

		public BattlefieldEffectPrefabPath(BattlefieldEffectType effectType)
		{
			this.effectType = effectType;
			// Both paths are set here and nowhere else, because effectType can only be assigned in
			// the constructor.
			Initialize();
		}

		private void Initialize()
		{
			// FrozenGround and FlameGround each get their own pair of paths. Any other type leaves
			// both paths as empty strings rather than null.
			switch (this.effectType)
			{
			case BattlefieldEffectType.FrozenGround:
				this.FrontEffectPrefabPath = "Prefabs/FX/Fx_Duel_ETC_blizzard";
				this.BackgroundEffectPrefabPath = "Prefabs/FX/Fx_Duel_ETC_IceGround";
				return;
			case BattlefieldEffectType.FlameGround:
				this.FrontEffectPrefabPath = "Prefabs/FX/Fx_Duel_ETC_FlameDust";
				this.BackgroundEffectPrefabPath = "Prefabs/FX/Fx_Duel_ETC_FlameGround";
				return;
			default:
				this.FrontEffectPrefabPath = string.Empty;
				this.BackgroundEffectPrefabPath = string.Empty;
				return;
			}
		}

		private BattlefieldEffectType effectType;
	}
}
