/*
 * Sets up one side's leader display for the entrance scene. Initialize stores the leader name and
 * side, loads the character sprite and entrance layout data, places the character and fills the
 * name labels. PlayLeaderEnterSpeech later plays the leader's matching-scene voice line.
 * SetLeaderImage reads isMine, leaderSprite and entranceData, so Initialize must assign them
 * before calling it.
 */
using System.Runtime.CompilerServices;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using ZenviRen.Localization;
using EvtaRel;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.PVPEntranceScene
{
    using static ZenviRen.Data.DB;
    public partial class LeaderContainer : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string userName, string leaderName, bool isMine)
        {
            this.leaderName = leaderName;
            this.isMine = isMine;

            leaderSprite = AssetBundleManager.LoadCardAsset<Sprite>(leaderName, "character");
            entranceData = LeaderDataRepository.GetEntranceData(leaderName);
            SetLeaderImage();

            Card card = CardDataRepository.CreateCard(leaderName);

            // A player-character leader with a non-empty user name shows that name in
            // LeaderNameText and blanks NameText. Otherwise NameText gets userName, possibly
            // empty, and LeaderNameText follows the card's alias key through the translator.
            if (LeaderDataRepository.IsPlayerCharacterName(leaderName)
                && !userName.IsNullOrEmpty())
            {
                // 실제 플레이어인 경우 랭킹 시스템의 닉네임을 보여준다
                NameText.CheckDefaultFont().text = string.Empty;
                LeaderNameText.CheckDefaultFont().text = userName;
                
            }
            
            else
            {
                // 일반적인 지도자 이름
                NameText.CheckDefaultFont().text = userName;
                LeaderNameText.SetTextTranslator(card.CardData.currentAliasKey);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetLeaderImage()
        {
            // 캐릭터 이미지
            SerializableVector2 position = isMine 
                ? entranceData.MyPosition 
                : entranceData.OpponentPosition;

            float scale = isMine 
                ? entranceData.MyScale 
                : entranceData.OpponentScale;

            // isMine picks the own-side or opponent position and scale. The scale is applied
            // equally on X and Y, with Z kept at 1.
            CharacterSet.transform.localPosition = (Vector3)position;
            CharacterSet.transform.localScale = new Vector3(scale, scale, 1f);

            Image []sourceImages = CharacterSet.GetComponentsInChildren<Image>(true);
            for (int i = 0; i < sourceImages.Length; i++)
            {
                Image img = sourceImages[i];
                // Only images named CharacterImage, inactive ones included, receive the sprite;
                // the other images in the character set keep theirs.
                if (img.name != $"CharacterImage")
                    continue;

                img.sprite = leaderSprite;

                // 카드 이미지의 높이만 맞출 경우 레터박스나 필러박스가 생성된다.
                // 레터박스나 필러박스를 방지하기 위해 이미지 컴포넌트의 크기를 적절하게 조절한다.
                IxmeZa.ImageEx.ResizeImageWithHeight(img,
                    MagicNumbers.OLD_CARDIMAGE_HEIGHT);
            }
        }

        /// <summary>
        /// 지도자 입장 대사를 출력한다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float PlayLeaderEnterSpeech()
        {
            // Returns whatever VoiceHelper.PlayVoice returns when the Voice feature value is 0,
            // and -1 otherwise.
            if ((int)FeatureMatrix.Get("Voice") == 0)
            {
                return VoiceHelper.PlayVoice(
                    leaderName, 
                    VoiceHelper.VoiceType.MatchingScene, 
                    0,
                    0f);
            }

            return -1f;
        }
    }
}
