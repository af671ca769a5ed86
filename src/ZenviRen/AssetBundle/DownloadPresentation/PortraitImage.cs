/*
 * Wraps one UI Image so portrait code can size, mirror, place and fade it through a single object.
 * Placement is kept as two parts, a position and an offset, and every change to either rewrites
 * the rect's local position as their sum. Fading runs through an owned float tweener, which
 * advances only when the owner calls Update once per frame after FadeIn or FadeOut.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;


namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public class PortraitImage
    {
        Image imageComponent = default;

        public PortraitImage(Image image)
        {
            imageComponent = image;
            alphaTweener = new UpdatingTweenerFloat();
        }

        public string CardAssetBundleName { get; set; } = default;

        public Sprite Sprite
        {
            get => imageComponent.sprite;
            set => imageComponent.sprite = value;
        }

        /// <summary>
        /// Width over height of the image's main texture, or 1 when there is none; a 512 by 256
        /// texture gives 2.
        /// </summary>
        public float TextureAspectRatio
        {
            get
            {
                var texture = imageComponent.mainTexture;
                return texture == null ? 1.0f : (float)texture.width / texture.height;
            }
        }

        public Material Material
        {
            get => imageComponent.material;
            set => imageComponent.material = value;
        }

        public Vector2 Size
        {
            get => imageComponent.rectTransform.sizeDelta;
            set => imageComponent.rectTransform.sizeDelta = value;
        }

        /// <summary>
        /// Reads the sprite's rect, so a sprite must be assigned before ResizeWith runs.
        /// </summary>
        Vector2 TextureSize
        {
            get => imageComponent.sprite.rect.size;
        }

        Vector2 position         = Vector2.zero;
        public Vector2 Position
        {
            get => position;
            set
            {
                position = value;

                ReposeImageRectTransform();
            }
        }

        Vector2 offset = Vector2.zero;
        public Vector2 Offset
        {
            get => offset;
            set
            {
                offset = value;

                ReposeImageRectTransform();
            }
        }

        public float Alpha
        {
            get => imageComponent.color.a;
            set => imageComponent.color = imageComponent.color.OverrideAlpha( value );
        }

        public Quaternion Rotation
        {
            get => imageComponent.rectTransform.localRotation;
            set => imageComponent.rectTransform.localRotation = value;
        }

        public Vector3 Scale
        {
            get => imageComponent.rectTransform.localScale;
            set => imageComponent.rectTransform.localScale = value;
        }

        public bool IsTweening  { get; private set; }   = default;

        UpdatingTweenerFloat alphaTweener = default;

        /// <summary>
        /// The tweened value is written into Alpha before the end check, so the last frame lands on
        /// the end value; while paused the tweener's Progress stays put and the alpha holds.
        /// </summary>
        public void Update()
        {
            if( IsTweening )
            {
                alphaTweener.Update();
                Alpha = alphaTweener.Value;
                
                if( alphaTweener.Tweener.IsTweening is false )
                {
                    IsTweening = false;
                }
            }
        }

        public void SetAlpha( float alpha )
        {
            var color   = imageComponent.color;
            color.a     = alpha;

            imageComponent.color = color;
        }



        /// <summary>
        /// Both scale signs are reset to positive first so a mirror from an earlier call does not
        /// linger. A negative size component becomes a flipped scale on that axis plus its absolute
        /// value: with a 200 by 300 sprite rect and size (-0.5, 1), Size becomes (100, 300) and
        /// scale.x goes negative while keeping its magnitude.
        /// </summary>
        public void ResizeWith( Vector2 offset, Vector2 size )
        {
            SetXScaleToPositive();
            SetYScaleToPositive();
            
            if( size.x < 0.0f )
            {
                size.x = size.x * -1.0f;
                SetXScaleToNegative();
            }
            
            if( size.y < 0.0f )
            {
                size.y = size.y * -1.0f;
                SetYScaleToNegative();
            }



            Size    = Vector2.Scale( TextureSize, size );
            Offset  = offset;
        }

        void SetXScaleToPositive()      => SetScaleX( Mathf.Abs( Scale.x ) );

        void SetXScaleToNegative()      => SetScaleX( -Mathf.Abs( Scale.x ) );

        void SetYScaleToPositive()      => SetScaleY( Mathf.Abs( Scale.y ) );

        void SetYScaleToNegative()      => SetScaleY( -Mathf.Abs( Scale.y ) );

        void SetScaleX( float value )
        {
            var changedScale = Scale;
            changedScale.x   = value;

            Scale = changedScale;
        }

        void SetScaleY( float value )
        {
            var changedScale = Scale;
            changedScale.y   = value;

            Scale = changedScale;
        }

        /// <summary>
        /// Applied after each Position or Offset change; position (10, 0) plus offset (0, 5) puts
        /// the rect at (10, 5).
        /// </summary>
        void ReposeImageRectTransform()     => imageComponent.rectTransform.localPosition = position + offset;

        /// <summary>
        /// Always starts from 0, whatever the current alpha is; the image alpha only changes on the
        /// next Update.
        /// </summary>
        public void FadeIn( float duration )
        {
            alphaTweener.Start( 0.0f, 1.0f, duration );
            IsTweening = true;
        }

        public void FadeOut( float duration )
        {
            alphaTweener.Start( 1.0f, 0.0f, duration );
            IsTweening = true;
        }

        public void PauseTween()    => alphaTweener.Tweener.Pause();

        public void ResumeTween()   => alphaTweener.Tweener.Resume();
    }
}
