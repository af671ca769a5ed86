/*
 * Fills a debug-menu scroll view with one clickable row per character name. UpdateNames removes
 * the existing rows, sorts the given list in place and adds a row for each name. AddValues clones
 * the row template, shows the name, stores the click callback and tints the row's button cyan when
 * TriggerDataRepository reports the name as implemented. GetContentNames reads the names back from
 * the rows in their child order.
 */
using static ZenviRen.Data.DB;
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Melvezo;
using System.Linq;

namespace ZenviRen.DebugMenu
{
    partial class AddCharacterSearchBoxContent : MonoBehaviour
    {
        public void AddValues(string name, Action<string> onClickCallback)
        {
            // The clone is first created under the template and then moved into the viewport. Its
            // z position, rotation and scale are reset so the move leaves no offset.
            GameObject result = Instantiate(characterNames, characterNames.transform);
            result.transform.SetParent(scrollViewPort);
            result.transform.SetLocalPositionZ(0);
            result.transform.localEulerAngles = new Vector3(0, 0, 0);
            result.transform.localScale = new Vector3(1, 1, 1);

            SearchResultContent resultContent = result.GetComponent<SearchResultContent>();
            resultContent.SetName(name);
            resultContent.OnClickCallback = onClickCallback;

            var checkButton = result.GetComponentInChildren<Button>();
            var image = checkButton.GetComponent<Image>();
            // Names not reported as implemented keep the template's button colour.
            if (TriggerDataRepository.IsImplemented(name))
            {
                image.color = Color.cyan;
            }
        }

        public void UpdateNames(List<string> names, Action<string> onClickCallback)
        {
            // Old rows are removed first so rows don't pile up over repeated searches. The
            // caller's list is reordered by the Sort below.
            ClearChild();
            // The four placeholder names sort ahead of all other names, which are in
            // ordinal-culture order; two placeholders compared with each other are treated as
            // equal, so their order among themselves is not fixed.
            names.Sort(delegate(string lv, string rv)
            {
                bool rvIsPlaceholder = rv == "Me" ||
                    rv == "Dummy" ||
                    rv == "SandbagM" ||
                    rv == "SandbagR";
                switch (lv)
                {
                    case "Me":
                    case "SandbagM":
                    case "SandbagR":
                    case "Dummy":
                        return rvIsPlaceholder ? 0 : -1;
                }

                if (rvIsPlaceholder)
                {
                    return 1;
                }

                return lv.CompareTo(rv);
            });

            foreach (var name in names)
            {
                AddValues(name, onClickCallback);
            }
        }

        public void ClearChild()
        {
            scrollViewPort.ClearChildren();
        }

        public List<string> GetContentNames()
        {
            // Every child of the viewport must carry a SearchResultContent; the result follows the
            // children's order.
            return scrollViewPort.transform.Cast<Transform>().Select(child => child.GetComponent<SearchResultContent>().GetName()).ToList();
        }
    }
}
