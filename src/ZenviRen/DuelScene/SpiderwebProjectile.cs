/*
 * Flies a particle-system projectile in a straight line from start to target with a linear DOTween
 * move. The object stays inactive until the tween starts playing. On arrival it despawns and then
 * calls the arrival callback.
 */
using System;
using Melvezo;
using ZenviRen.Data;
using UnityEngine;
using DG.Tweening;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	class SpiderwebProjectile : BaseProjectile
	{
		public SpiderwebProjectile(ProjectileType type) : base(type)
		{ }

		protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
		{
			var projectile = obj.GetComponent<ParticleSystem>();
			// The object is deactivated and stopped here, and the OnPlay callback below activates
			// it, so it only appears once the move starts.
			projectile.gameObject.SetActive(false);
			projectile.Stop();
			projectile.transform.position = fromPosition;
			projectile.transform.LookAt(toPosition);

			projectile.gameObject.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;

			projectile.transform.position = fromPosition;
			var tweener = projectile.transform.DOMove(toPosition, duration);
			tweener.SetEase(Ease.Linear);
			tweener.OnPlay(() =>
			{
				projectile.gameObject.SetActive(true);
			});

			tweener.OnComplete(() =>
			{
				// Despawn runs before onArrive, so the callback runs after the projectile has
				// already despawned.
				Despawn();

				if (onArrive != null)
					onArrive();
			});

			Holder.Add(tweener);
		}
	}
}
