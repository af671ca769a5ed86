/*
 * Keeps named color sets, each a color plus an array of UI graphics, and recolors the graphics of
 * the selected set. Picking a name for CurrentSet from the dropdown built by GetAllSets calls
 * Apply at once.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public partial class ColorGroup : MonoBehaviour
{
    [Serializable]
    public partial class ColorSet
    {
        public ColorSet()
        {
            // Starts with an empty array so a new set has no targets rather than a null one.
            targets = new Graphic[0];
        }

        [ShowInInspector]
        public Color Color { get => color; set => color = value; }

        [ShowInInspector()]
        public Graphic[] Targets { get => targets; set => targets = value; }

        public void Apply()
        {
            if (targets == null)
                return;

            foreach (Graphic graphic in targets)
            {
                graphic.color = color;

                // NOTE. 에디터 상에서 색상이 변경되지 않는 문제 대응
                if (!Application.isPlaying)
                {
                    graphic.SetActive(false);
                    graphic.SetActive(true);
                }
            }
        }
    }

    [ShowInInspector()]
    [ValueDropdown("GetAllSets")]
    public string CurrentSet { get => currentSet; set { currentSet = value; Apply(); } }

    public List<string> GetAllSets()
    {
        List<string> collection = new List<string>();

        foreach (ColorSet colorSet in colorSets)
        {
            // Null entries and empty names are skipped, so the dropdown offers only usable names.
            if (colorSet == null || colorSet.Name.IsNullOrEmpty())
                continue;

            collection.AddIfNotExist(colorSet.Name);
        }

        return collection;
    }

    [Button()]
    void Apply()
    {
        // Several sets may share a name; each match is applied in list order, so a later set's
        // color wins on any shared graphic.
        foreach (ColorSet colorSet in colorSets)
        {
            if (colorSet.Name != currentSet)
                continue;

            colorSet.Apply();
        }
    }
}
