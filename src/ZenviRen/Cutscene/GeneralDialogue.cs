/*
 * Builds a cutscene dialogue on top of DialogueBase that chooses a character-box template for each
 * slot. Initialize loads a templates prefab and fills the templates dictionary with one child
 * component per CharacterBoxBattlefieldType value. It then destroys the dimmed background image
 * and creates a spotlight of its own. GetBoxTemplate picks a template by slot index, choosing a
 * duo or a trio layout for slots 0 and 1 by whether a box exists in slot 2 or 3. OpenSpeechBubble
 * places a bubble relative to an existing box.
 */
namespace ZenviRen.Cutscene
{
    using System;
    using System.Collections.Generic;
    using Melvezo;
    using IxmeZa;
    using UnityEngine;

    /// <summary>
    /// General 구성을 가진 연출용 대화창 구성입니다.
    /// </summary>
    public partial class GeneralDialogue : DialogueBase
    {
        public GeneralDialogue()
        {
            // The dictionary starts empty and is filled only by Initialize, so GetBoxTemplate
            // throws KeyNotFoundException if it runs before then.
            templates = new Dictionary<CharacterBoxBattlefieldType, CharacterBoxTemplate>();
        }

        public void Initialize()
        {
            base.Initialize();

            GameObject prefab =
                BundleResources.Load<GameObject>("Prefabs/Cutscene/CharacterBox Templates");

            GameObject battlefields = prefab.FindChildByName("CharacterBox Battlefield");

            // Every enum value needs a child whose name matches its ToString exactly. Initialize
            // must run only once per instance, because Dictionary.Add throws on a key that is
            // already present.
            foreach (CharacterBoxBattlefieldType battlefieldType
                in Enum.GetValues(typeof(CharacterBoxBattlefieldType)))
            {
                CharacterBoxTemplate template =
                    battlefields.FindChildByName<CharacterBoxTemplate>(battlefieldType.ToString());

                templates.Add(battlefieldType, template);
            }

            // 불필요합니다.
            Destroy(dimmedBackgroundImage);

            // 전신 캐릭터만 담당하던 Spotlight를 이모티콘도 담당하도록 합니다.
            InitializeSpotlight();
        }

        private void InitializeSpotlight()
        {
            // 캐릭터 Spotlight를 이모티콘 연출에서도 쓸 수 있도록 합니다.
            Spotlight origin = BundleResources.Load<Spotlight>("Prefabs/Cutscene/Spotlight");
            // The spotlight is parented under this dialogue's transform, so Unity destroys it
            // together with the dialogue.
            spotlight = Instantiate(origin, this.transform);

            spotlight.Initialize();
        }

        public override CharacterBoxTemplate GetBoxTemplate(int index)
        {
            // Example: with boxes in slots 0, 1 and 2 but none in slot 3, index 0 gives
            // Battlefield1Trio and index 1 gives Battlefield2Duo. Any index outside 0 to 3 logs an
            // error and returns null.
            switch (index)
            {
                case 0:
                    {
                        if (GetBox(2) != null)
                        {
                            return templates[CharacterBoxBattlefieldType.Battlefield1Trio];
                        }
                        else
                        {
                            return templates[CharacterBoxBattlefieldType.Battlefield1Duo];
                        }
                    }

                case 1:
                    {
                        if (GetBox(3) != null)
                        {
                            return templates[CharacterBoxBattlefieldType.Battlefield2Trio];
                        }
                        else
                        {
                            return templates[CharacterBoxBattlefieldType.Battlefield2Duo];
                        }
                    }

                case 2:
                    {
                        return templates[CharacterBoxBattlefieldType.Battlefield3];
                    }

                case 3:
                    {
                        return templates[CharacterBoxBattlefieldType.Battlefield4];
                    }
            }

            Debug.LogError("잘못된 인덱스 접근입니다.");
            return null;
        }

        public override void OpenSpeechBubble(string key, string text)
        {
            if (IsBoxExist(key))
            {
                CharacterBox box = GetBox(key);

                // The bubble is anchored at the box's local position plus its own offset, and the
                // face pivot object is passed along with it.
                OpenSpeechBubble(key, box.transform.localPosition +
                                            box.GetSpeechBubbleOffset(), text,
                                            box.FacePivot.gameObject);
            }
            else
            {
                Debug.LogError($"알 수 없는 key: {key}");
            }
        }
    }
}
