/*
 * Several features of the presentation layer are checked on GameObjects built in code. A disabled
 * UIEffect leaves an Image's material as assigned, and CardOffsetSetter falls back to a unit
 * offset. Delayed plays through EffectTool and DirectorTool end inactive or run their callback,
 * TextTranslator and TextData set text and fonts, a graphics config broadcast changes
 * CardDataImageInfo's resolution, and HolderableAnimator shifts a clip's time. Most tests begin
 * with Engine.Reset, and those that dispatch or register through GameSystem call
 * GameSystem.Initialize after it. Prefabs reach the code under test only through
 * ResourceProviders, which the Prefab helper fills.
 */
using System;
using System.Reflection;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Presentation;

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
            // The effect is disabled before the material is set, so the assertion shows that a
            // disabled UIEffect does not replace what the Image was given.
            effect.enabled = false;

            // A Material on a null shader is enough, because Assert.Same compares identity only.
            var material = new Material((Shader)null);
            image.material = material;
            Assert.Same(material, image.material);
        }

        [Fact]
        public void UnknownCardNameGetsTheDefaultOffsetTransform()
        {
            // The name has no entry, so the returned data must carry the default transform: scale
            // 1 and a zero offset.
            var data = new CardOffsetSetter().GetOffsetData("NoSuchCard");
            Assert.Equal(1f, data.Transform.Scale);
            Assert.Equal(Vector2.zero, data.Transform.Offset);
        }

        /// <summary>Supplies to Resources, under its name, an inactive prefab with the given components.</summary>
        static GameObject Prefab(string path, params Type[] components)
        {
            var prefab = new GameObject(path, components);
            prefab.SetActive(false);
            // The provider matches the exact path and returns null for any other path or type.
            ResourceProviders.Add((p, type) => p == path ? prefab : null);
            return prefab;
        }

        [Fact]
        public void DelayedEffectsDestroyedDuringTheirDelayStayInThePool()
        {
            Engine.Reset();
            GameSystem.Initialize();
            var timelinePrefab = Prefab("Test/DestroyedDelayedTimeline", typeof(PlayableDirector));
            // The director gets an empty TimelineAsset so that DirectorTool has a playable asset
            // to start.
            timelinePrefab.GetComponent<PlayableDirector>().playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
            // Prefab(...).name is the path itself, because the GameObject was named with it.
            var effect = EffectTool.PlayOnceDelayed(Prefab("Test/DestroyedDelayedFx").name, 0.1f);
            var timeline = DirectorTool.PlayOnceDelayed(timelinePrefab.name, null, 0.1f).gameObject;
            // Both are destroyed while their 0.1 s delay is still running; after 30 frames neither
            // instance may be active.
            EffectTool.Destroy(effect);
            DirectorTool.Destroy(timeline);
            Engine.RunFrames(30);
            Assert.False(effect.activeSelf);
            Assert.False(timeline.activeSelf);
        }

        [Fact]
        public void DelayedEffectCallsItsOnCompleteAfterPlaying()
        {
            Engine.Reset();
            GameSystem.Initialize();
            bool completed = false;
            // The callback only sets the flag, so the assertion after 30 frames shows that the
            // delay and the play both ended and onComplete ran.
            EffectTool.PlayOnceDelayed(Prefab("Test/CompletedDelayedFx").name, 0.1f, onComplete: () => completed = true);
            Engine.RunFrames(30);
            Assert.True(completed);
        }

        [Fact]
        public void TranslatorShowsTheTextOnATextMeshAndWithASizeOnlyLanguageSetting()
        {
            Engine.Reset();
            DB.PreAssetBundleInit();
            DB.LocalizationDataRepository.RegisterText("Test/Greeting", "Hello", Language.English);

            var textMesh = new GameObject("Mesh", typeof(TextMesh)).GetComponent<TextMesh>();
            // With null passed as the Text, the translator writes to the TextMesh on its own
            // GameObject.
            textMesh.gameObject.AddComponent<TextTranslator>().SetTextTranslator(null, "Test/Greeting");
            Assert.Equal("Hello", textMesh.text);

            var text = new GameObject("Text", typeof(Text)).GetComponent<Text>();
            var translator = text.gameObject.AddComponent<TextTranslator>();
            // The English TextData carries only a font size and no font, and the text must still
            // be written.
            translator.SetTextData(Language.English, new TextData { fontSize = 30 });
            translator.SetTextTranslator(text, "Test/Greeting");
            Assert.Equal("Hello", text.text);
        }

        [Fact]
        public void TextDataWithAKoreanEnglishFontGivesThaiTextTheThaiFont()
        {
            Engine.Reset();
            // Only the path Fonts/RSU_BOLD yields a font, so the asserted name shows that SetText
            // loaded the font by that path.
            ResourceProviders.Add((path, type) => path == "Fonts/RSU_BOLD" ? new Font("RSU_BOLD") : null);
            var text = new GameObject("Text", typeof(Text)).GetComponent<Text>();
            // The TextData's own font is a Korean and English font; for Language.Thai, SetText
            // puts a different font on the Text.
            new TextData { font = new Font("BMDOHYEON_ttf") }.SetText(text, Language.Thai);
            Assert.Equal("RSU_BOLD", text.font.name);
        }

        /// <summary>Notes the card image resolution that a listener of its change reads.</summary>
        class ResolutionListener
        {
            /// <summary>
            /// Read stays null until the handler runs, so the final assertion also shows that the
            /// message reached the listener.
            /// </summary>
            public CardDataImageResolution? Read;
            /// <summary>
            /// The value is read inside the handler, so it shows what listeners see at dispatch
            /// time, not after it.
            /// </summary>
            [Handler] void OnMessage(CardDataImageResolutionChangedMessage msg) => Read = CardDataImageInfo.CurrentImageResolution;
        }

        [Fact]
        public void CardImageResolutionListenersReadTheNewResolution()
        {
            Engine.Reset();
            GameSystem.Initialize();
            // Destroy is called before the module is registered, so the resolution is set fresh by
            // SetHQCardImagesReady.
            CardDataImageInfo.Destroy();
            var bundles = new AssetBundleModule();
            GameSystem.RegisterModule(bundles);
            // SetHQCardImagesReady is non-public and is invoked by reflection; it leaves the
            // resolution at High, the state the broadcast must change.
            typeof(AssetBundleModule).GetMethod("SetHQCardImagesReady", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bundles, null);
            Assert.Equal(CardDataImageResolution.High, CardDataImageInfo.CurrentImageResolution);

            var listener = new ResolutionListener();
            GameSystem.RegisterObject(listener);
            // UseHQTexture set to "false" must bring the resolution to Low before the listener's
            // handler runs.
            new GraphicsConfigModule.GraphicsConfigChangedBroadcast
            {
                ConfigType = GraphicsConfigModule.ConfigType.UseHQTexture,
                ConfigValue = new GraphicsConfigModule.ConfigValue("false")
            }.Dispatch();
            Assert.Equal(CardDataImageResolution.Low, listener.Read);
        }

        [Fact]
        public void HolderableAnimatorJumpAdvancesItsClipBySeconds()
        {
            Engine.Reset();
            var clip = new AnimationClip { name = "Spin", wrapMode = WrapMode.Loop };
            // The curve runs from 0 at 0 s to 1 at 2 s, so the clip lasts 2 seconds and normalized
            // time is seconds divided by 2.
            clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, 2f, 1f));
            var controller = new RuntimeAnimatorController();
            controller.AddState("Spin", clip);
            var animator = new GameObject("Shard", typeof(Animator)).GetComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            var holder = animator.gameObject.AddComponent<HolderableAnimator>();

            // JumpTime(0.5) moves the clip by half a second, 0.5 / 2 = 0.25 normalized; Update(0f)
            // applies the jump without adding time.
            holder.JumpTime(0.5f);
            animator.Update(0f);
            Assert.Equal(0.25f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
            // A second jump adds to the first rather than replacing it: 1.0 s / 2 = 0.5.
            holder.JumpTime(0.5f);
            animator.Update(0f);
            Assert.Equal(0.5f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
        }
    }
}
