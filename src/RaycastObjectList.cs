/*
 * Each frame while printLog is set, lists in the Text the hierarchy path of every object the
 * current EventSystem's raycasters hit under the mouse, one line per hit; the Text is hidden
 * otherwise.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RaycastObjectList : UIBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private bool printLog;

    private void Update()
    {
        // The Text's visibility follows printLog every frame, so clearing the flag also hides the
        // last output.
        text.enabled = printLog;
        if (!printLog || EventSystem.current == null)
        {
            return;
        }

        var pointer = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition
        };
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, results);

        var sb = new StringBuilder();
        results.ForEach(result =>
        {
            var transformStack = new Stack<string>();
            // The loop stops before the root, so a hit on Canvas/Panel/Button is listed as
            // "Panel/Button", and a hit on a root object gives an empty line.
            for (var trans = result.gameObject.transform; trans.parent != null; trans = trans.parent)
            {
                transformStack.Push(trans.name);
            }
            // The stack pops from just under the root down to the hit object, and only the last
            // name gets no trailing slash.
            while (transformStack.Count > 1)
            {
                sb.AppendFormat("{0}/", transformStack.Pop());
            }
            sb.AppendLine(transformStack.Count > 0 ? transformStack.Pop() : string.Empty);
        });
        text.text = sb.ToString();
    }
}
