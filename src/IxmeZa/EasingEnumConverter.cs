/*
 * Converts between DOTween's Ease and the Equation enum by name. Ease names put the direction
 * first and Equation names put it last, so each method moves the direction part to the other end
 * and parses the result with Enum.Parse, which throws if no member matches.
 */
using System;
using Melvezo;
using static Melvezo.Easing;
using DG.Tweening;
using UnityEngine.Assertions;

namespace IxmeZa
{
    public static class EasingEnumConverter
    {
        static readonly string IN_OUT = "InOut";
        static readonly string OUT_IN = "OutIn";
        static readonly string IN = "In";
        static readonly string OUT = "Out";

        public static Equation DOTweenToEasing(Ease ease)
        {
            string str;

            if (ease == Ease.Unset || ease.ToString().Contains("Flash") || ease.ToString().Contains("Internal"))
            {
                throw new System.Exception("사용하지 않기로 규약한 easing에 대한 변환을 요청하였습니다. Unset / Flash / Internal은 사용하지 말아주세요");
            }

            str = ease.ToString();

            // InOut is tested before In because InOut names also start with In. For example,
            // InOutQuad becomes QuadInOut, while names with no direction, such as Linear, pass
            // through unchanged.
            if (str.StartsWith(IN_OUT))
            {
                str = str.RemovePrefix(IN_OUT);
                str += IN_OUT;
            }
            else if (str.StartsWith(IN))
            {
                str = str.RemovePrefix(IN);
                str += IN;
            }
            else if (str.StartsWith(OUT))
            {
                str = str.RemovePrefix(OUT);
                str += OUT;
            }

            return (Equation)System.Enum.Parse(typeof(Equation), str);
        }

        public static Ease EasingToDOTween(Equation ease)
        {
            string str;

            str = ease.ToString();
            // Suffixes are tested longest first, since QuadInOut also ends with Out and an OutIn
            // name also ends with In.
            if(str.EndsWith(IN_OUT))
            {
                str = str.RemoveSuffix(IN_OUT);
                str = IN_OUT + str;
            }
            else if(str.EndsWith(OUT_IN))
            {
                str = str.RemoveSuffix(OUT_IN);
                str = OUT_IN+ str;
            }
            else if(str.EndsWith(IN))
            {
                str = str.RemoveSuffix(IN);

                str = IN + str;
            }
            else if(str.EndsWith(OUT))
            {
                str = str.RemoveSuffix(OUT);
                str = OUT + str;
            }
            return (Ease)System.Enum.Parse(typeof(Ease), str);
        }
    }
}
