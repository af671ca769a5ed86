/*
 * Holds a snapshot of texture records keyed by integer id, with a byte total, and logs it through
 * Debug.Log. Dump lists every record with the largest Size first. Diff compares two snapshots: it
 * reports counts and megabyte totals with their difference, then lists the ids present on only one
 * side. TotalSize is its own field and is never recomputed from the records.
 */
namespace Melvezo
{
    using System.Linq;
    using System.Text;
    using System.Collections.Generic;
    using UnityEngine;

    public class TextureUsage
    {
        public class Item
        {
            public int Id;
            public string Name;
            public int Width;
            public int Height;
            /// <summary>
            /// Size is used only for sorting; the printed size comes from MegaSize, which is set
            /// independently.
            /// </summary>
            public long Size;
            public float MegaSize;
            public string Format;

            public string Dump()
            {
                // One line per texture, for example "12 / hero / 512 / 512 / RGBA32 / 1.00".
                return string.Format("{0} / {1} / {2} / {3} / {4} / {5:F2}",
                    Id, Name, Width, Height, Format, this.MegaSize);
            }
        }

        /// <summary>
        /// Diff matches entries between snapshots by this key, not by Name.
        /// </summary>
        public Dictionary<int, Item> TextureInfoes = new Dictionary<int, Item>();

        public long TotalSize;

        //----------------------------------------------------------------------------
        public void Dump()
        {
            var items = this.TextureInfoes.Values.ToList();
            // Descending by Size, so the largest textures print first.
            items.Sort((a, b) => (int)(b.Size - a.Size));

            var sb = new StringBuilder();
            // Bytes become megabytes by dividing by 1024 twice, for example 3145728 prints as
            // 3.00.
            sb.AppendLine(string.Format("Count: {0} / Size: {1:F2}", items.Count, this.TotalSize / 1024f / 1024f));
            for (int i = 0; i < items.Count; i++)
            {
                sb.AppendLine(items[i].Dump());
            }
            Debug.Log(sb.ToString());
        }

        //----------------------------------------------------------------------------
        public void Diff(TextureUsage rhs)
        {
            var sb = new StringBuilder();

            int lhsCount = this.TextureInfoes.Count;
            int rhsCount = rhs.TextureInfoes.Count;
            // Prints this count, the other count and this minus the other, for example "Count: 10
            // / 7 / 3".
            sb.AppendLine("Count: " + lhsCount + " / " + rhsCount + " / " + (lhsCount - rhsCount));

            float lhsMegaSize = this.TotalSize / 1024f / 1024f;
            float rhsMegaSize = rhs.TotalSize / 1024f / 1024f;
            sb.AppendLine(string.Format("Size: {0:F2} / {1:F2} / {2:F3}", lhsMegaSize, rhsMegaSize, lhsMegaSize - rhsMegaSize));

            sb.AppendLine("LHS: ");
            foreach (var lhs in this.TextureInfoes)
            {
                // A key for which the lookup in rhs gives a non-null item is skipped, leaving only
                // textures unique to this snapshot. Textures present in both are never compared.
                var rhs0 = rhs.TextureInfoes.GetOrDefault(lhs.Key);
                if (rhs0 != null) continue;

                var lhsItem = lhs.Value;
                sb.AppendLine(lhsItem.Dump());
            }

            sb.AppendLine("RHS: ");
            foreach (var rhs0 in rhs.TextureInfoes)
            {
                // Mirror of the loop above; it lists textures that only the other snapshot has.
                var lhs = this.TextureInfoes.GetOrDefault(rhs0.Key);
                if (lhs != null) continue;

                var rhsItem = rhs0.Value;
                sb.AppendLine(rhsItem.Dump());
            }

            Debug.Log(sb.ToString());
        }
    }
}
