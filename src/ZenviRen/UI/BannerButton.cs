/*
 * Turns a banner click into a main menu UI command. On wake it attaches its click handler to the
 * Button on the same object, and each click dispatches an event name picked by the serialized
 * target scene, but only while a main menu module is found.
 */
using UnityEngine;
using UnityEngine.UI;
using static MVUIInputModule;
using Melvezo;

namespace ZenviRen.UI
{
    public partial class BannerButton : MonoBehaviour
    {
        enum TargetScene { None, Event, SpecialMission }
        private Button button;
        [SerializeField] private TargetScene ClickScene;
        #region MonoBehaviour Method

        private void Awake()
        {
            button = gameObject.GetComponent<Button>();
            // With no Button here, no handler is attached and the banner does nothing.
            if (button == null) return;
            button.onClick.AddListener(OnClick);
        }

        #endregion

        #region Private Method
        private void OnClick()
        {
            MainMenuModule mainMenuModule = GameSystem.FindModule<MainMenuModule>();
            if (mainMenuModule == null)
            {
                Debug.LogError("메인메뉴가 아닙니다. 배너 버튼이 정상적으로 작동하지 않습니다.");
                return;
            }

            // None, the enum's default, matches neither branch, so nothing is dispatched.
            if (ClickScene == TargetScene.Event)
            {
                new MVUIClick().Dispatch("EventMode/Show");
            }
            else if (ClickScene == TargetScene.SpecialMission)
            {
                new MVUIClick().Dispatch("GoSpecialMission");
            }

        }
        #endregion
    }
}   
