/*
 * Points the 3D UI helper at the GameObject of the nearest Character among this object and its
 * parents, and falls back to the base choice when there is none.
 */
using UnityEngine;
using ZenviRen.DuelScene;

namespace ZenviRen.UI
{
    [AddComponentMenu("MV/UI/CharacterUIAssistant")]
    public class CharacterUIAssistant : UI3DAssistant
    {
        protected override GameObject GetGameObject()
        {
            Character owner = gameObject.GetComponentInParent<Character>();
            if(owner != null)
            {
                return owner.gameObject;
            }

            return base.GetGameObject();
        }
    }
}
