/*
 * Defines per-component property records that a named UI state holds. Each record pairs target
 * values with bool flags that say which of those values to write. State keeps one list per record
 * type. Its Apply walks the lists in a fixed order, drops records whose component is gone, and
 * calls each record's Apply. That Apply writes only the flagged values onto its component.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.StateSelector
{
    /// <summary>
    /// Base of every property record: Component is the target, and Apply writes the record's
    /// enabled values onto it. Subclasses are plain serializable data with one bool gate per value.
    /// </summary>
    abstract class BaseProperty<TC> where TC : UnityEngine.Component
    {
        public TC Component;
        public abstract void Apply();

        public BaseProperty<TC> Clone()
        {
            // MemberwiseClone is shallow, so the copy points at the same Component and shares any
            // reference-type fields such as a Sprite or Gradient.
            return (BaseProperty<TC>)this.MemberwiseClone();
        }
    }

    [Serializable]
    class GameObjectProperty : BaseProperty<Transform>
    {
        public bool Active;
        public bool UseActive;

        public override void Apply()
        {
            // Active is passed to SetActive only when UseActive is set; otherwise the object's
            // active state is left as it is.
            if (UseActive) Component.SetActive(Active);
        }
    }
    
    [Serializable]
    class StateSelectorProperty : BaseProperty<StateSelector_V3>
    {
        public string StateName;
        public bool UseStateName;

        public override void Apply()
        {
            // Forwards StateName to the nested StateSelector_V3, whose Set does nothing and
            // returns false when no state has that name.
            if (UseStateName) Component.Set(StateName);
        }
    }

    [Serializable]
    class TweenSelectorProperty : BaseProperty<TweenSelector_V3>
    {
        public string TweenName;
        public bool UseTweenName;

        public override void Apply()
        {
            if (UseTweenName) Component.Set(TweenName);
        }
    }

    [Serializable]
    class RectTransformProperty : BaseProperty<RectTransform>
    {
        public Vector3 LocalPosition;
        public bool UseLocalPosition;
        public Quaternion Rotation;
        public bool UseRotation;
        public Vector3 LocalScale;
        public bool UseLocalScale;

        public override void Apply()
        {
            if (UseLocalPosition) this.Component.localPosition = LocalPosition;
            // rotation is the world-space rotation, while the position and scale set here are
            // local.
            if (UseRotation) this.Component.rotation = Rotation;
            if (UseLocalScale) this.Component.localScale = LocalScale;
        }
    }

    [Serializable]
    partial class GraphicProperty : BaseProperty<Graphic>
    {
        public Color Color;
        public bool UseColor;

        public override void Apply()
        {
            if (UseColor) Component.color = Color;
        }
    }

    [Serializable]
    class TextProperty : BaseProperty<Text>
    {
        public string Text;
        public bool UseText;
        public int FontSize;
        public bool UseFontSize;

        public override void Apply()
        {
            if (UseText)
            {
                if (ZenviRen.Data.DB.LocalizationDataRepository.Contains(Text))
                {
                    // A Text value that is a key in the localization repository is replaced by its
                    // translation; any other value is shown as written. Both paths assign through
                    // the object returned by FontManager.CheckDefaultFont.
                    ZenviRen.Localization.FontManager.CheckDefaultFont(Component).text = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText(Text);
                }
                else
                {
                    ZenviRen.Localization.FontManager.CheckDefaultFont(Component).text = Text;
                } 
            }
            // Font size is independent of UseText and is set on the component directly.
            if (UseFontSize) Component.fontSize = FontSize;
        }
    }

    [Serializable]
    class ImageProperty : BaseProperty<Image>
    {
        public Sprite Sprite;
        public bool UseSprite;
        /// <summary>
        /// Defaults to true, so a newly added record resizes the Image to the sprite's native size;
        /// it has no effect unless UseSprite is set.
        /// </summary>
        public bool UseNativeSize = true;

        public override void Apply()
        {
            if (UseSprite)
            {
                Component.sprite = Sprite;
                if (UseNativeSize) this.Component.SetNativeSize();
            }
        }
    }

    [Serializable]
    class SelectableProperty : BaseProperty<Selectable>
    {
        public bool Interactable;
        public bool UseInteractable;

        public override void Apply()
        {
            if (UseInteractable) Component.interactable = Interactable;
        }
    }

    [Serializable]
    class CanvasGroupProperty : BaseProperty<CanvasGroup>
    {
        public float Alpha;
        public bool UseAlpha;
        public bool BlocksRaycasts;
        public bool UseBlocksRaycasts;

        public override void Apply()
        {
            if (UseAlpha) Component.alpha = Alpha;
            if (UseBlocksRaycasts) Component.blocksRaycasts = BlocksRaycasts;
        }
    }

    [Serializable]
    partial class ShadowProperty : BaseProperty<Shadow>
    {
        /// <summary>
        /// Private but serialized, so the color is set in the inspector and cannot be assigned from
        /// outside this class.
        /// </summary>
        [SerializeField] private Color EffectColor;
        public bool UseEffectColor;

        public override void Apply()
        {
            if (UseEffectColor) Component.effectColor = EffectColor;
        }
    }

    [Serializable]
    class ToggleProperty : BaseProperty<Toggle>
    {
        public bool IsOn;
        public bool UseIsOn;

        public override void Apply()
        {
            if (UseIsOn) Component.isOn = IsOn;
        }
    }

    [Serializable]
    class UIEffectProperty : BaseProperty<UIEffect>
    {
        /// <summary>
        /// The gate fields here break the usual Use prefix pattern: UseUseGrayscale gates the value
        /// UseGrayscale, UseGrayscaleStrength gates GrayscaleStrength, and _GrayscaleRamp gates
        /// GrayscaleRamp.
        /// </summary>
        public bool UseUseGrayscale;
        public bool UseGrayscale;
        public bool UseGrayscaleStrength;
        public float GrayscaleStrength;
        public Gradient GrayscaleRamp;
        public bool _GrayscaleRamp;

        public override void Apply()
        {
            if (UseUseGrayscale) Component.UseGrayscale = UseGrayscale;
            if (UseGrayscaleStrength) Component.GrayscaleStrength = GrayscaleStrength;
            if (_GrayscaleRamp) Component.GrayscaleRamp = GrayscaleRamp;
        }
    }

    [Serializable]
    class CardViewProperty : BaseProperty<CardViewImage>
    {
      
        /// <summary>
        /// The underscore fields are the gates: _IsGrayScale controls whether IsGrayScale is
        /// written, and _IsBackSide controls whether IsBackSide is written.
        /// </summary>
        public bool _IsGrayScale;
        public bool IsGrayScale;
        public bool _IsBackSide;
        public bool IsBackSide;

        public override void Apply()
        {
            if (_IsGrayScale)
                Component.IsGrayscale = IsGrayScale;

            if (_IsBackSide)
                Component.IsBackSide = IsBackSide;

        }
    }

    [Serializable]
    class State
    {
        public string Name;

        /// <summary>
        /// Only this list is created up front; the others may stay null, which ApplyList treats as
        /// empty.
        /// </summary>
        public List<GameObjectProperty> GameObjectPropertyList = new List<GameObjectProperty>();
        public List<StateSelectorProperty> StateSelectorPropertyList;
        public List<TweenSelectorProperty> TweenSelectorPropertyList;
        public List<RectTransformProperty> RectTransformPropertyList;
        public List<GraphicProperty> GraphicPropertyList;
        public List<TextProperty> TextPropertyList;
        public List<ImageProperty> ImagePropertyList;
        public List<SelectableProperty> SelectablePropertyList;
        public List<CanvasGroupProperty> CanvasGroupPropertyList;
        public List<ShadowProperty> ShadowPropertyList;
        public List<ToggleProperty> TogglePropertyList;
        public List<UIEffectProperty> UIEffectPropertyList;
        public List<CardViewProperty> CardViewPropertyList;
        
        public void Apply()
        {
            // GameObject activity is applied first and the nested StateSelector_V3 and
            // TweenSelector_V3 entries last, so anything those nested selectors write lands after
            // this state's own component values.
            this.ApplyList<Transform, GameObjectProperty>(this.GameObjectPropertyList);
            
            this.ApplyList<RectTransform, RectTransformProperty>(this.RectTransformPropertyList);
            this.ApplyList<Graphic, GraphicProperty>(this.GraphicPropertyList);
            this.ApplyList<Text, TextProperty>(this.TextPropertyList);
            this.ApplyList<Image, ImageProperty>(this.ImagePropertyList);
            this.ApplyList<Selectable, SelectableProperty>(this.SelectablePropertyList);
            this.ApplyList<CanvasGroup, CanvasGroupProperty>(this.CanvasGroupPropertyList);
            this.ApplyList<Shadow, ShadowProperty>(this.ShadowPropertyList);

            this.ApplyList<Toggle, ToggleProperty>(this.TogglePropertyList);
            this.ApplyList<UIEffect, UIEffectProperty>(this.UIEffectPropertyList);
            this.ApplyList<CardViewImage, CardViewProperty>(this.CardViewPropertyList);
            
            this.ApplyList<StateSelector_V3, StateSelectorProperty>(this.StateSelectorPropertyList);
            this.ApplyList<TweenSelector_V3, TweenSelectorProperty>(this.TweenSelectorPropertyList);
        }

        // 만약 컴포넌트가 빠져 있다면 제거하고 넘어간다.
        private void ApplyList<TC, TP>(List<TP> list) where TC : UnityEngine.Component where TP : BaseProperty<TC>
        {
            // A null list is skipped, which covers the lists that State does not initialise.
            if(list == null) return;
            // Destroyed components compare equal to null through Unity's overloaded operator, so
            // their records are dropped. The removal changes the list in place and persists in
            // this State.
            list.RemoveAll(x => x.Component == null);
            list.ForEach(x => x.Apply());
        }
    }
}
