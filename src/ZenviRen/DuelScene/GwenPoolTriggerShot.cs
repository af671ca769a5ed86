/*
 * Queues the start effect and a projectile message that carries bomb projectile data, the player
 * flag and the board. The shot's length grows with each target.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class GwenPoolTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// Projectile settings taken from the trigger for the chosen projectile type.
        /// </summary>
        public ProjectileBaseData ProjectileData;
        /// <summary>
        /// Passed on unchanged from the constructor's `isMyPlayer` argument.
        /// </summary>
        public bool IsMyPlayer;
        public ProjectileType ProjectileType;
    }

    public class GwenPoolTriggerShot : TriggerShotBase
    {
        public GwenPoolTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, bool isMyPlayer, BattlefieldBoard hud)
        {
            // This shot always uses the bomb projectile type, and the same value drives both the
            // data lookup and the message.
            ProjectileType type = ProjectileType.Bomb;

            ProjectileBaseData data = trigger.ProjectileData.GetData(type);

            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});
            messages.Add(duration,
                new GwenPoolTriggerMessage
                {
                    From = from, Targets = targets, Trigger = trigger, ProjectileData = data, IsMyPlayer = isMyPlayer,
                    BattlefieldBoard = hud, ProjectileType = type
                });

            // With Duration 1.0, ShootDelay 0.25 and four targets, the shot adds 1.0 + 1.0 = 2.0.
            duration += trigger.Duration + targets.Count * trigger.TriggerTiming["ShootDelay"];
        }
    }
}
