/*
 * Drives one stage marker on the world map by switching named child objects between locked,
 * unlocked and current looks. Awake finds the Current, Locked, Unlocked and Light children, so it
 * must run before Initialize. Initialize stores the stage data, writes the label, gathers the
 * connecting line pieces, and then calls SetEnable before SetAsCurrent. That order matters because
 * SetEnable turns the current and light objects off, and SetAsCurrent reads the IsEnabled value
 * that SetEnable stores.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.Worldmap
{
    internal partial class StageMarker : MonoBehaviour
    {
        private GameObject currentObj;
        private GameObject lightObj;
        /// <summary>
        /// Each line transform adds two entries to each list, its horizontal piece and its corner
        /// piece.
        /// </summary>
        private List<GameObject> lineOffs;
        private List<GameObject> lineOns;
        private GameObject lockedObj;
        private CampaignStageData stageData;
        private GameObject unlockedObj;
        public bool IsEnabled { get; private set; } = false;
        public int StageNum { get; private set; }

        void Awake()
        {
            currentObj = transform.FindChildByName("Current").gameObject;

            lockedObj = transform.FindChildByName("Locked").gameObject;
            unlockedObj = transform.FindChildByName("Unlocked").gameObject;

            lightObj = transform.FindChildByName("Light").gameObject;
        }

        public void Initialize(bool isOn, bool isCurrent, CampaignStageData data, List<Transform> lineList)
        {
            stageData = data;
            StageNum = data.ID;

            InitNames(data.Number);
            InitLines(lineList);
            SetEnable(isOn);
            SetAsCurrent(isCurrent);
        }

        void InitNames(int number)
        {
            // A number of 1 or more is shown as digits, e.g. 3 shows "3"; 0 or below shows "INTRO"
            // at font size 24 on all three looks.
            if (number > 0)
            {
                currentObj.FindChildByName<Text>("Name").CheckDefaultFont().text = number.ToString();
                lockedObj.FindChildByName<Text>("Name").CheckDefaultFont().text = number.ToString();
                unlockedObj.FindChildByName<Text>("Name").CheckDefaultFont().text = number.ToString();
            }
            else
            {
                currentObj.FindChildByName<Text>("Name").CheckDefaultFont().text = "INTRO";
                lockedObj.FindChildByName<Text>("Name").CheckDefaultFont().text = "INTRO";
                unlockedObj.FindChildByName<Text>("Name").CheckDefaultFont().text = "INTRO";

                currentObj.FindChildByName<Text>("Name").fontSize = 24;
                lockedObj.FindChildByName<Text>("Name").fontSize = 24;
                unlockedObj.FindChildByName<Text>("Name").fontSize = 24;
            }
        }

        /// <summary>
        /// Rebuilds both lists on every call; each given transform needs all four named children.
        /// </summary>
        void InitLines(List<Transform> lineList)
        {
            lineOns = new List<GameObject>();
            lineOffs = new List<GameObject>();
            foreach (var line in lineList)
            {
                var lineOff = line.FindChildByName("LineHorizontal_Off").gameObject;
                var lineOffCorner = line.FindChildByName("Corner_Off").gameObject;
                lineOffs.Add(lineOff);
                lineOffs.Add(lineOffCorner);

                var lineOn = line.FindChildByName("LineHorizontal_On").gameObject;
                var lineOnCorner = line.FindChildByName("Corner_On").gameObject;
                lineOns.Add(lineOn);
                lineOns.Add(lineOnCorner);
            }
        }

        /// <summary>
        /// True hides both the locked and unlocked looks and shows the light; false shows whichever
        /// of them matches IsEnabled, e.g. enabled gives unlocked.
        /// </summary>
        public void SetAsCurrent(bool value)
        {
            lockedObj.SetActive(!value && !IsEnabled);
            unlockedObj.SetActive(!value && IsEnabled);

            lightObj.SetActive(value);
            currentObj.SetActive(value);
        }

        /// <summary>
        /// Lines show their on pieces when enabled and their off pieces otherwise; the current
        /// highlight is always cleared here.
        /// </summary>
        public void SetEnable(bool value)
        {
            IsEnabled = value;

            lockedObj.SetActive(!value);
            unlockedObj.SetActive(value);

            lightObj.SetActive(false);
            currentObj.SetActive(false);

            foreach (var lineOn in lineOns)
                lineOn.SetActive(value);

            foreach (var lineOff in lineOffs)
                lineOff.SetActive(!value);
        }

        public int GetStageID()
        {
            return stageData.ID;
        }
    }
}
