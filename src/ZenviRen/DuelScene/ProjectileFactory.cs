/*
 * Maps each ProjectileType to its projectile class, then initializes the new instance with an
 * optional prefab path and data before returning it.
 */
using ZenviRen.Data;
namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Projectile 타입에 맞게 생성
    /// </summary>
    public static class ProjectileFactory
    {
        /// <summary>
        /// Construction and initialization always happen together here, so every returned
        /// projectile has had Initialize called with the given path and data, and either of these
        /// may be null.
        /// </summary>
        public static BaseProjectile CreateProjectile(ProjectileType type, string prefabPath = null, ProjectileBaseData data = null)
        {
            var product = Create(type);
            product.Initialize(prefabPath, data);
            return product;
        }

        private static BaseProjectile Create(ProjectileType type)
        {
            switch (type)
            {
                case ProjectileType.Default:
                    return new ArrowProjectile(ProjectileType.Default);
                case ProjectileType.Knife:
                    return new KnifeProjectile(ProjectileType.Knife);
                case ProjectileType.Beam:
                    return new BeamProjectile(ProjectileType.Beam);
                case ProjectileType.Missile:
                    return new MissileProjectile(ProjectileType.Missile);
                case ProjectileType.Spiderweb:
                    return new SpiderwebProjectile(ProjectileType.Spiderweb);
                case ProjectileType.EnergyPiece:
                    return new EnergyPiece(ProjectileType.EnergyPiece);
                case ProjectileType.Firearm:
                    return new FirearmProjectile(ProjectileType.Firearm);
                case ProjectileType.OnScreen:
                    return new OnScreenProjectile(ProjectileType.OnScreen);
                case ProjectileType.Bomb:
                    return new BombProjectile(ProjectileType.Bomb);

                // Any value without its own case falls back to an arrow projectile tagged Default,
                // so the type the caller passed is not kept.
                default:
                    return new ArrowProjectile(ProjectileType.Default);
            }
        }
    }
}
