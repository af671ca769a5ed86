/*
 * Holds a list of display targets (images, particle systems and nested selectors) gathered from
 * its own hierarchy, plus a list of named statuses, and applies a status by name. In the editor,
 * Initialize rebuilds the target list by walking the children, and AddStatus appends a new Status
 * built from that list, so Initialize has to run first for a new status to see current targets. At
 * runtime the static Set finds the component on a GameObject and forwards the name to Apply, which
 * runs the first status whose ColorSetName matches.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.Presentation
{
	public partial class ColorSelector : MonoBehaviour
	{
		/// <summary>
		/// Rebuilt from scratch by Initialize; a child that has its own ColorSelector is stored as
		/// one entry and its subtree is not walked.
		/// </summary>
		[SerializeField] private List<Target> targetList = new List<Target>();
		[SerializeField] private List<Status> statusList = new List<Status>();

		#region Utilization

		/// <summary>
		/// Null objects are ignored silently, an object without the component is only logged, and
		/// the bool from Apply is discarded, so an unknown status name gives no feedback here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Set(GameObject gameObject, string statusName)
		{
			if (gameObject == null)
			{
				return;
			}

			var colorSelector = gameObject.GetComponent<ColorSelector>();

			if (colorSelector != null)
			{
				colorSelector.Apply(statusName);
			}
			else
			{
				Debug.Log($"{gameObject.name}에 ColorSelector가 없습니다.");
			}
		}

		#endregion

		#region Edit

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Button(ButtonSizes.Medium), HorizontalGroup("MidButton")]
		void Initialize()
		{
			// Replacing the list discards entries from a previous run, so pressing the button
			// twice does not duplicate targets.
			targetList = new List<Target>();

			if (transform.GetComponent<Image>())
			{
				targetList.Add(new Target(transform.gameObject, TargetType.Image));
			}

			if (transform.GetComponent<ParticleSystem>())
			{
				targetList.Add(new Target(transform.gameObject, TargetType.ParticleSystem));
			}

			// The root was checked above without a ColorSelector test because it carries this
			// component; recursion starts at its children.
			CollectChildsProperties(transform);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void CollectChildsProperties(Transform obj)
		{
			int childCount = obj.childCount;

			for (int i = 0; i < childCount; i++)
			{
				Transform child = obj.GetChild(i);

				// A child with its own selector is added as a single entry, so its images and
				// particles are not also added here.
				if (child.GetComponent<ColorSelector>())
				{
					targetList.Add(new Target(child.gameObject, TargetType.ColorSelector));
				}
				else
				{
					if (child.GetComponent<Image>())
					{
						targetList.Add(new Target(child.gameObject, TargetType.Image));
					}

					// Both checks run independently, so an object with an Image and a
					// ParticleSystem yields two entries.
					if (child.GetComponent<ParticleSystem>())
					{
						targetList.Add(new Target(child.gameObject, TargetType.ParticleSystem));
					}

					CollectChildsProperties(child);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Button(ButtonSizes.Medium), HorizontalGroup("MidButton")]
		void AddStatus()
		{
			Status dyeingStatus = new Status(targetList);
			statusList.Add(dyeingStatus);
		}

		#endregion

		#region Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> GetStatusList()
		{
			List<string> list = new List<string>();

			foreach (Status dyeingStatus in statusList)
			{
				list.Add(dyeingStatus.ColorSetName);
			}

			return list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Apply(string statusName)
		{
			foreach (Status dyeingStatus in statusList)
			{
				// Only the first match is applied; a later status with a duplicate name is never
				// reached. Returns false when nothing matches, including when the status list is
				// empty.
				if (dyeingStatus.ColorSetName == statusName)
				{
					dyeingStatus.Apply();
					return true;
				}
			}

			return false;
		}

		#endregion
	}
}
