// Stand-in for UnityEngine.Sprite: a rectangle of a texture with its pivot; geometry is the rect's quad.
using System;

namespace UnityEngine
{

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit = 100f;
        /// <summary>
        /// Never set in this stub, so border is always zero and GetInnerUV equals GetOuterUV. In
        /// Unity, borders come from the sprite's import settings or a Create overload that takes
        /// them.
        /// </summary>
        private Vector4 m_Border;

        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
                public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) return null;
            return new Sprite
            {
                m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit, name = texture.name
            };
        }

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Vector4 border => m_Border;
        public bool packed => false;

        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                Vector2 center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }

        public Vector2[] vertices
        {
            get
            {
                Bounds b = bounds;
                return new[] { new Vector2(b.min.x, b.min.y), new Vector2(b.min.x, b.max.y), new Vector2(b.max.x, b.max.y), new Vector2(b.max.x, b.min.y) };
            }
        }

        public Vector2[] uv
        {
            get
            {
                float tw = m_Texture != null ? m_Texture.width : 1f, th = m_Texture != null ? m_Texture.height : 1f;
                float x0 = m_Rect.xMin / tw, x1 = m_Rect.xMax / tw, y0 = m_Rect.yMin / th, y1 = m_Rect.yMax / th;
                return new[] { new Vector2(x0, y0), new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0) };
            }
        }

        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 3, 0 };
    }
}

namespace UnityEngine.Sprites
{
    /// <summary>Sprite geometry helpers for UI meshes.</summary>
    public static class DataUtility
    {
        /// <summary>The UV rectangle (xMin, yMin, xMax, yMax) of the sprite's area inside its borders.</summary>
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            if (sprite == null) return Vector4.zero;
            Texture2D tex = sprite.texture;
            float tw = tex != null ? tex.width : 1f, th = tex != null ? tex.height : 1f;
            Rect r = sprite.textureRect;
            Vector4 b = sprite.border;
            return new Vector4((r.xMin + b.x) / tw, (r.yMin + b.y) / th, (r.xMax - b.z) / tw, (r.yMax - b.w) / th);
        }

        /// <summary>The UV rectangle (xMin, yMin, xMax, yMax) of the sprite's whole area in its texture.</summary>
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            if (sprite == null) return Vector4.zero;
            Vector2[] uv = sprite.uv;
            return new Vector4(uv[0].x, uv[0].y, uv[2].x, uv[2].y);
        }
    }
}
