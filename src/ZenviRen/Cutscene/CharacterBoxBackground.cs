/*
 * Wraps a UI Image used as a character box backdrop so callers can swap its sprite, tint, size and
 * corner anchoring. A placement value picks a corner through a lookup table, and AlignAnchorAs
 * pins the image's anchors and pivot to that corner. Each background subclass builds one wrapper
 * from its Image, sets the sprite at construction and reports its type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public static class CharacterBoxPlacementExt
    {
        /// <summary>
        /// Indexed by the placement's integer value. Values 0 and 2 map to top-left (0,1), 1 and 3
        /// to top-right (1,1), and any other value throws.
        /// </summary>
        public static Vector2[] pivots = new Vector2[] {
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(0, 1),
            new Vector2(1, 1),
        };

        public static Vector2 Pivot(this CharacterBoxPlacement placement)
        {
            return pivots[(int)placement];
        }
    }

    public class CharacterBoxBackgroundImage
    {
        public Image ImageComponent { get; private set; }

        public CharacterBoxBackgroundImage(Image backgroundImageComponent)
        {
            ImageComponent = backgroundImageComponent;
        }

        public void ChangeSpriteTo(Sprite sprite)
        {
            ImageComponent.sprite = sprite;
        }

        public void ChangeColorTo(Color color)
        {
            ImageComponent.color = color;
        }

        public void ResizeTo(Vector2 size)
        {
            ImageComponent.rectTransform.sizeDelta = size;
        }

        public void AlignAnchorAs(CharacterBoxPlacement placement)
        {
            ImageComponent.rectTransform.anchorMin = placement.Pivot();
            ImageComponent.rectTransform.anchorMax = placement.Pivot();
            ImageComponent.rectTransform.pivot = placement.Pivot();
            // With anchors and pivot on the same corner, a zero offset puts the image's corner
            // exactly on the parent's corner. For example, (1,1) keeps it flush top-right.
            ImageComponent.rectTransform.anchoredPosition = Vector3.zero;
        }

        public Vector2 TextureSize()
        {
            // Size of the sprite's region within its texture, so a sprite must already be
            // assigned.
            return this.ImageComponent.sprite.textureRect.size;
        }
    }

    public abstract class CharacterBoxBackground
    {
        public CharacterBoxBackgroundImage Image;
        public abstract CharacterBoxBackgroundType BackgroundType();

        public CharacterBoxBackground(Image imageComponent)
        {
            Image = new CharacterBoxBackgroundImage(imageComponent);
        }
    }


    public class CharacterBoxBattlefieldBackground : CharacterBoxBackground
    {
        public CharacterBoxBattlefieldBackground(Image imageComponent, Sprite sprite) : base(imageComponent)
        {
            Image.ChangeSpriteTo(sprite);
        }

        public override CharacterBoxBackgroundType BackgroundType()
        {
            return CharacterBoxBackgroundType.BattlefieldBackground;
        }
    }

    public class CharacterBoxImageBackground : CharacterBoxBackground
    {
        public CharacterBoxImageBackground(Image imageComponent, Sprite sprite) : base(imageComponent)
        {
            Image.ChangeSpriteTo(sprite);
        }

        public override CharacterBoxBackgroundType BackgroundType()
        {
            return CharacterBoxBackgroundType.Image;
        }
    }
}
