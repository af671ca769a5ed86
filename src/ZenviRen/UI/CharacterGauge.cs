/*
 * Drives a character's attack and health meters: Init resets both and shows the range icon only
 * for ranged character cards, and the setters then write values straight to the meters.
 */
using Melvezo;
using EvtaRel.Data;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class CharacterGauge : MonoBehaviour
    {
        [SerializeField] private MeterBase attackMeter;
        [SerializeField] private MeterBase healthMeter;
        [SerializeField] private GameObject rangeIconGroup;
        public void Init(int healthMax, CardType cardType_)
        {
            healthMeter.SetValueAndRange(0, 0, healthMax);
            attackMeter.SetValueAndRange(0, 0, 9999);

            rangeIconGroup.SetActive(cardType_ == CardType.RangeCharacterCard);
        }

        public void SetHPMax(int maxHP)
        {
            // Makes the same call as Init, so changing the maximum also resets the meter's value.
            healthMeter.SetValueAndRange(0, 0, maxHP);
        }
        public void SetHP(int value, float durationSec = 0)
        {
            healthMeter.Value = value;
        }

        public void SetAttack(int value, int baseAtk, int enhancedAttack, float durationSec = 0)
        {
            attackMeter.Value = value;
        }
    }
}
