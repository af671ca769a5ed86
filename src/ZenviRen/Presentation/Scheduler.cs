/*
 * Static front for one shared SchedulerContext. Register and Unregister add it to Handlers or
 * remove it, and Clear, Add, Update and the interrupt calls forward straight to it. Skip and the
 * speed calls instead dispatch messages, which the context's [Handler] methods apply to its
 * elapsed time and time scale.
 */
using System.Collections.Generic;
using UnityEngine;

using Melvezo;

namespace ZenviRen.Presentation
{
    public static class Scheduler
    {
        private static readonly SchedulerContext SCHEDULER = new SchedulerContext();

        public static void Register()
        {
            Handlers.Add(SCHEDULER);
        }

        public static void Unregister()
        {
            Handlers.Remove(SCHEDULER);
        }

        /// <summary>
        /// 처리중인 모든 제시를 중단합니다.
        /// </summary>
        public static void Clear()
        {
            SCHEDULER.Clear();
        }

        public static void Add(IPresentationShot shot)
        {
            SCHEDULER.AddShot(shot);
        }

        public static void Update(float deltaSeconds)
        {
            SCHEDULER.Update(deltaSeconds);
        }

        public static void BeginInterrupt()
        {
            SCHEDULER.BeginInterrupt();
        }

        public static void EndInterrupt()
        {
            SCHEDULER.EndInterrupt();
        }

        public static void Skip(float seconds)
        {
            var msg = new PresentationTimeJumpMessage();
            msg.JumpSeconds = seconds;
            msg.Dispatch();
        }

        public static void MultiplySpeed(float scale)
        {
            var msg = new PresentationChangeTimeScaleMessage();
            // Speeds compound: at a current scale of 2, MultiplySpeed(0.5f) sends 2 * 0.5 = 1.
            msg.TimeScale = SCHEDULER.TimeScele * scale;
            msg.Dispatch();
        }

        public static void ResetSpeed()
        {
            var msg = new PresentationChangeTimeScaleMessage();
            // Sends an absolute 1, whatever earlier multiplications set.
            msg.TimeScale = 1.0f;
            msg.Dispatch();
        }
    }
}
