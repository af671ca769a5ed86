/*
 * Attaches an arbitrary object as a tag to a GameObject through a TagComponent, adding the
 * component on the first set.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/View/TagComponent")]
    public partial class TagComponent : MonoBehaviour
    {
        public static void SetTag(GameObject gameObj, object tag)
        {
            SetTag(gameObj.transform, tag);
        }

        public static void SetTag(Transform tr, object tag)
        {
            TagComponent tagComponent = tr.GetComponent<TagComponent>();
            // Reusing an existing component makes repeated calls overwrite one tag rather than
            // stack components.
            if (tagComponent == null) tagComponent = tr.gameObject.AddComponent<TagComponent>();

            tagComponent.Tag = tag;
        }

        public static object GetTag(GameObject gameObj)
        {
            return GetTag(gameObj.transform);
        }

        public static object GetTag(Transform tr)
        {
            TagComponent tag = tr.GetComponent<TagComponent>();
            // A missing component and a stored null tag both return null.
            if (tag == null) return null;

            return tag.Tag;
        }
    }
}
