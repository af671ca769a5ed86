using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>
    /// A width x height grid kept row by row in one list. JSON goes through List2DJsonConverter,
    /// which reads and writes the members width, height and rawList by name.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(List2DJsonConverter))]
    public class List2D<T>
    {
        private int width;
        private int height;
        private List<T> rawList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List2D()
        {
            rawList = new List<T>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List2D(int width_, int height_)
        {
            width = width_;
            height = height_;
            rawList = new List<T>(new T[width * height]);
        }

        public int Width { [MethodImpl(MethodImplOptions.NoInlining)] get { return width; } }
        public int Height { [MethodImpl(MethodImplOptions.NoInlining)] get { return height; } }
        public List<T> RawList { [MethodImpl(MethodImplOptions.NoInlining)] get { return rawList; } }

        public T this[int x, int y]
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return rawList[y * width + x]; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { rawList[y * width + x] = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsIn(int x, int y)
        {
            return 0 <= x && x < width && 0 <= y && y < height;
        }
    }
}
