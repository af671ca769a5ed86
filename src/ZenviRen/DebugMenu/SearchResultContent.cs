/*
 * Represents one search result row: it shows a name in a child text label and, when clicked,
 * passes that displayed text to OnClickCallback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen.DebugMenu
{
    partial class SearchResultContent : MonoBehaviour
    {
        public Action<string>   OnClickCallback { get; set; }

        public void Awake()
        {
            // The label is taken from the first child of the first child, and its font size is
            // fixed at 15.
            characterName = gameObject.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
            characterName.fontSize = 15;
        }
        
        public void SetName(string inputName)
        {
            characterName.CheckDefaultFont().text = inputName;
        }

        public void OnClick()
        {
            // The callback receives the displayed text exactly as shown, including any text before
            // a colon.
            OnClickCallback(characterName.text);
        }
        
        public string GetName()
        {
            return characterName.text;
        }
    }
}
