/*
 * Base for pooled entities, with one static Pool shared by every subclass. Despawn and DespawnThis
 * raise IsDespawning before calling Cleanup so that Cleanup goes ahead, then return the entity to
 * the pool.
 */
using UnityEngine;

namespace Melvezo
{
public abstract class PoolableEntityBase : EntityBase
{
	protected static Pool			Pool = new Pool();
	
	protected static bool			IsDespawning;



	public override void Cleanup()
	{
		if (!IsDespawning)
		{
			Debug.LogError("PoolableEntity.Cleanup(): Use Despawn() instead of Cleanup(). This is PoolableEntity: "
				+ GetType().FullName);
			IsDespawning = false;
			return;
		}

		IsDespawning = false;
		
		base.Cleanup();
	}

	/// <summary>
	/// Also sets the caller's reference to null.
	/// </summary>
	public static void Despawn<T>(ref T e) where T : PoolableEntityBase
	{
		if (e == null) return;

		IsDespawning = true;
		e.Cleanup();
		
		Pool.Despawn(e);
		e = null;
	}

	public static void DespawnThis(PoolableEntityBase e)
	{
		if (e == null) return;

		IsDespawning = true;
		e.Cleanup();
		
		Pool.Despawn(e);
	}
}
}
