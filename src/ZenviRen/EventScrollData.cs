/*
 * Plain data for one event scroll list item: its news entry, its decoration and cover textures, a
 * default cover image path, and the new-mark and daily-stage flags.
 */
using ZenviRen.Protocol;
using ZenviRen.UI;
using UnityEngine;
namespace ZenviRen
{
    public class EventScrollData : IScrollItemData
    {
        public EventNewsItem EventNewsItem { get; set; }
        public Texture2D DecoIamgeTexture { get; set; }
        public Texture2D CoverImageTexture { get; set; }
        public string DefaultCoverImagePath { get; set; }
        public bool IsNewMark { get; set; }
        public bool IsDailyStage { get; set; }
    }
}
