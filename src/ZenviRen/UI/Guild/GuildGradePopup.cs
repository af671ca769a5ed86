/*
 * Shows a popup listing guild members and their grades. A Show message opens it, and an Update
 * message refreshes it in place. Both handlers store the viewer's own member data in static fields
 * on GuildGradeScrollItem and clear its leader tracking before rebuilding the scroll view, because
 * every row reads those statics while binding. The background trigger and the close button both
 * close it.
 */
using Melvezo;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

namespace ZenviRen.UI.Guild
{
    public class GuildGradePopup : BasePopup
    {
        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
            public GuildMemberScrollData MyMemberData;
        }
        public class Update : MessageBase
        {
            public GuildDetailData DetailData;
            public GuildMemberScrollData MyMemberData;
        }

        [SceneObject("./")]
        CanvasGroup canvasGroup      = default;
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger  = default;
        [SceneObject("./CloseButton")]
        Button            closeButton = default;
        [SceneObject("./ScrollRect")]
        MVScrollRect      scrollRect  = default;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() => {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, bgTrigger.gameObject);
            });
            closeButton.onClick.AddListener(() => {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Confirm, bgTrigger.gameObject);
            });
            // Starts inactive; only the Show handler activates it.
            gameObject.SetActive(false);
        }

        [Melvezo.Handler]
        IEnumerator OnHandler(Show msg)
        {
            // Hidden by alpha while the list is bound over the next frame, so a half-filled list
            // is never visible; alpha goes back to 1 just before Open.
            canvasGroup.alpha = 0f;
            gameObject.SetActive(true);
            yield return null;
            GuildGradeScrollItem.MyData       = msg.MyMemberData;
            // Clearing the leader statics keeps SwitchGrade from demoting a row that belonged to a
            // previously bound list.
            GuildGradeScrollItem.MasterData   = null;
            GuildGradeScrollItem.MasterItem   = null;
            scrollRect.Init();
            scrollRect.SetData<GuildMemberScrollData>(msg.DetailData.GetCopiedMemberList());
            canvasGroup.alpha = 1f;
            Open();
        }

        [Melvezo.Handler]
        void OnHandler(Update msg)
        {
            // Same rebinding as Show, but without the hidden frame or reopening, for a popup that
            // is already on screen.
            GuildGradeScrollItem.MyData       = msg.MyMemberData;
            GuildGradeScrollItem.MasterData   = null;
            GuildGradeScrollItem.MasterItem   = null;
            scrollRect.Init();
            scrollRect.SetData<GuildMemberScrollData>(msg.DetailData.GetCopiedMemberList());
        }
    }
}
