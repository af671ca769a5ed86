/*
 * Posts a single BlockAnotherAction message at the shot's current time. The message is added in
 * Build rather than in the constructor, and the shot adds no duration.
 */
using ZenviRen.Presentation;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class BlockAnotherActionShot : PresentationShotBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockAnotherActionShot()
            : base()
        {
        }

        /// <summary>
        /// 構築
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float Build()
        {
            messages.Add(duration, new BlockAnotherAction());
            return duration;
        }
    }
}
