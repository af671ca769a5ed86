/*
 * Draws one row of the grade list: a member's card, name, level and grade label, plus a button
 * that opens a grade-change popup for that member. Static fields shared by all rows hold the
 * viewer's data and the row currently showing the leader. When a new leader row is bound, the
 * previous leader is demoted. The owning popup must set MyData and clear both leader statics
 * before it binds the list.
 */
using Melvezo;
using UnityEngine.UI;
using UnityEngine;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using EvtaRel.Data;

namespace ZenviRen.UI.Guild
{
    public class GuildGradeScrollItem : ScrollItem
    {
        [SceneObject("./CARD_Compact")]
        CardView       cardView    = default;
        [SceneObject("./CharacterName")]
        Text           nameText    = default;
        [SceneObject("./Text_LV")]
        Text           levelText   = default;
        [SceneObject("./GradeButton")]
        Button         gradeButton = default;
        [SceneObject("./GradeButton/Text")]
        Text           gradeText   = default;
        [SceneObject("./GradePopupRoot")]
        Transform      popupRoot   = default;
        GuildMemberScrollData memberData;


        /// <summary>
        /// Read by SwitchGrade for its Grade, so it must be set before any row is bound.
        /// </summary>
        public static GuildMemberScrollData MyData;
        public static GuildMemberScrollData MasterData;
        public static GuildGradeScrollItem MasterItem;

        protected override void Awake()
        {
            base.Awake();
            gradeButton.onClick.AddListener(() => {
                var msg = new MemberGradePopup.Show();

                msg.MemberData = memberData;
                msg.PopupRoot = popupRoot;
                msg.MyData = MyData;
                msg.Dispatch();
            });
        }

        public override void SetData(IScrollItemData data)
        {
            memberData = data as GuildMemberScrollData;

            // The do-while(false) lets the card lookup stop with break when there is no image key
            // or no matching card; the card view then keeps whatever it showed before.
            do
            {
                if (memberData.CharacterImg.IsNullOrEmpty()) break;

                CardData cardData = CardDataRepository.GetCardData(memberData.CharacterImg);
                if (cardData == null) break;

                cardView.Set(cardData, 1);

            } while (false);

            nameText.CheckDefaultFont().text = memberData.CharacterName;
            levelText.CheckDefaultFont().text = string.Format("Lv.{0}", memberData.Level);
            SwitchGrade(memberData.Grade);
        }


        void SwitchGrade(Grade grade)
        {
            if (grade == Grade.Leader)
            {
                // Demotes only when another row already holds the leader and its data differs from
                // this member's; rebinding the current leader's data changes nothing.
                if ((MasterItem != null) && (MasterItem != this) && (MasterData != memberData))
                {
                    // The old row is redrawn only if it still shows the old leader's data, but
                    // that data's Grade is lowered either way; the recursive call passes Member,
                    // so it never re-enters this branch.
                    if (MasterItem.memberData == MasterData) MasterItem.SwitchGrade(Grade.Member);
                    MasterData.Grade = Grade.Member;
                }
                MasterItem      = this;
                MasterData      = MasterItem.memberData;
            }

            // Enabled only for members whose grade is lower than the viewer's in enum order.
            gradeButton.interactable = grade < MyData.Grade;

            switch (grade)
            {
                case Grade.Leader:
                    TextTranslatorEx.SetTextTranslator(gradeText, "Text/Guild/Grade/Leader");
                    break;
                case Grade.CoLeader:
                    TextTranslatorEx.SetTextTranslator(gradeText, "Text/Guild/Grade/CoLeader");
                    break;
                case Grade.Elder:
                    TextTranslatorEx.SetTextTranslator(gradeText, "Text/Guild/Grade/Elder");
                    break;
                case Grade.Member:
                    TextTranslatorEx.SetTextTranslator(gradeText, "Text/Guild/Grade/Member");
                    break;
                default:
                    return;
            }
        }
    }
}
