// Stand-in for UnityEngine.EventSystems.BaseInput: the mouse state the input module reads (UnityEngine.Input by default); set BaseInputModule.inputOverride to feed other input.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public class BaseInput : UIBehaviour
    {
        public virtual bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);
        public virtual bool GetMouseButtonUp(int button) => Input.GetMouseButtonUp(button);
        public virtual bool GetMouseButton(int button) => Input.GetMouseButton(button);
        public virtual Vector2 mousePosition => Input.mousePosition;
    }
}
