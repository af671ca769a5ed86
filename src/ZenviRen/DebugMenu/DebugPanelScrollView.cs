/*
 * Builds a scroll list of debug buttons and finds them again by name. Each button is created from
 * a prefab under the viewport content and is given the name, label, colour and click handler
 * passed in.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen.DebugMenu
{
    partial class DebugPanelScrollView : MonoBehaviour
    {
        public void RegisterButton(string buttonName, UnityAction onClickFunction, Color color)
        {
            var debugButton = Object.Instantiate(debugButtonPrefap, new Vector3(0, 0, 0), debugButtonPrefap.transform.rotation);
            debugButton.name = buttonName;
            // The parent is changed while world values are kept, so scale, rotation and local Z
            // are reset afterwards to fit the content.
            debugButton.transform.SetParent(scrollViewPortContent);
            debugButton.transform.localScale = new Vector3(1,1,1);
            debugButton.transform.localEulerAngles = new Vector3(0,0,0);
            debugButton.transform.SetLocalPositionZ(0);
            debugButton.GetComponentInChildren<Text>().CheckDefaultFont().text = buttonName;
            debugButton.GetComponent<Image>().color = color;
            debugButton.GetComponent<Button>().onClick.AddListener(onClickFunction);
        }
        
        public Button GetButton(string buttonName)
        {
            Button debugButton = null;
            // Matching uses the GameObject name that RegisterButton set, so with duplicate names
            // the earliest child wins; null means no match.
            foreach(Transform child in scrollViewPortContent)
            {
                debugButton = child.gameObject.GetComponent<Button>();
                if(debugButton.name == buttonName)
                {
                    return debugButton;
                }
            }

            return null;
        }
    }
}
