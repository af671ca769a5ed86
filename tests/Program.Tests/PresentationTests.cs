using System;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Localization;

namespace Program.Tests
{
    /// <summary>Effects, card offsets and text translation on the stand-in engine.</summary>
    public class PresentationTests
    {
        [Fact]
        public void DisabledUIEffectNoLongerOverwritesTheGraphicsMaterial()
        {
            Engine.Reset();
            var image = new GameObject("Image", typeof(Image)).GetComponent<Image>();
            var effect = image.gameObject.AddComponent<UIEffect>();
            effect.enabled = false;

            var material = new Material((Shader)null);
            image.material = material;
            Assert.Same(material, image.material);
        }

        [Fact]
        public void UnknownCardNameGetsTheDefaultOffsetTransform()
        {
            var data = new CardOffsetSetter().GetOffsetData("NoSuchCard");
            Assert.Equal(1f, data.Transform.Scale);
            Assert.Equal(Vector2.zero, data.Transform.Offset);
        }
    }
}
