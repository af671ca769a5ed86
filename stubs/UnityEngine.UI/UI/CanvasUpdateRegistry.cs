// Stand-in for UnityEngine.UI.CanvasUpdateRegistry and ICanvasElement: the queues of dirty layouts and graphics rebuilt once a frame.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    public class CanvasUpdateRegistry
    {
        static CanvasUpdateRegistry s_Instance;
        bool m_PerformingLayoutUpdate;
        bool m_PerformingGraphicUpdate;
        readonly List<ICanvasElement> m_LayoutRebuildQueue = new List<ICanvasElement>();
        readonly List<ICanvasElement> m_GraphicRebuildQueue = new List<ICanvasElement>();
        int m_LastUpdateFrame = -1;

        protected CanvasUpdateRegistry() { }

        public static CanvasUpdateRegistry instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new CanvasUpdateRegistry();
                    Canvas.EnsureFrameHook();
                }
                return s_Instance;
            }
        }

        static bool ObjectValidForUpdate(ICanvasElement element)
        {
            if (element == null) return false;
            if (element is Object obj) return obj != null;
            return true;
        }

        static int ParentCount(Transform child)
        {
            int count = 0;
            for (var p = child != null ? child.parent : null; p != null; p = p.parent) count++;
            return count;
        }

        /// <summary>Runs the queued layout rebuilds (parents first), then the graphic rebuilds.</summary>
        void PerformUpdate()
        {
            m_PerformingLayoutUpdate = true;
            var layoutQueue = new List<ICanvasElement>(m_LayoutRebuildQueue);
            m_LayoutRebuildQueue.Clear();
            layoutQueue.RemoveAll(e => !ObjectValidForUpdate(e) || e.IsDestroyed());
            layoutQueue.Sort((a, b) => ParentCount(a.transform).CompareTo(ParentCount(b.transform)));
            for (int i = 0; i <= (int)CanvasUpdate.PostLayout; i++)
                foreach (var element in layoutQueue)
                {
                    try { element.Rebuild((CanvasUpdate)i); }
                    catch (System.Exception e) { Debug.LogException(e); }
                }
            foreach (var element in layoutQueue) element.LayoutComplete();
            m_PerformingLayoutUpdate = false;

            // Unity culls its registered clippers, such as RectMask2D, between the layout and
            // graphic passes, but this stub has no such step.
            m_PerformingGraphicUpdate = true;
            var graphicQueue = new List<ICanvasElement>(m_GraphicRebuildQueue);
            m_GraphicRebuildQueue.Clear();
            graphicQueue.RemoveAll(e => !ObjectValidForUpdate(e) || e.IsDestroyed());
            for (int i = (int)CanvasUpdate.PreRender; i < (int)CanvasUpdate.MaxUpdateValue; i++)
                foreach (var element in graphicQueue)
                {
                    try { element.Rebuild((CanvasUpdate)i); }
                    catch (System.Exception e) { Debug.LogException(e); }
                }
            foreach (var element in graphicQueue) element.GraphicUpdateComplete();
            m_PerformingGraphicUpdate = false;
        }

        /// <summary>Called by the canvases once per frame and by Canvas.ForceUpdateCanvases.</summary>
        internal static void Update(bool force)
        {
            var registry = instance;
            int frame = Time.frameCount;
            // Without force this runs at most once per frame. Unity's registry runs its update
            // every time Canvas.willRenderCanvases fires.
            if (!force && registry.m_LastUpdateFrame == frame) return;
            registry.m_LastUpdateFrame = frame;
            if (registry.m_PerformingLayoutUpdate || registry.m_PerformingGraphicUpdate) return;
            registry.PerformUpdate();
        }

        public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element) => TryRegisterCanvasElementForLayoutRebuild(element);

        public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            if (element == null || instance.m_PerformingLayoutUpdate || instance.m_LayoutRebuildQueue.Contains(element)) return false;
            instance.m_LayoutRebuildQueue.Add(element);
            return true;
        }

        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element) => TryRegisterCanvasElementForGraphicRebuild(element);

        public static bool TryRegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            if (element == null || instance.m_PerformingGraphicUpdate || instance.m_GraphicRebuildQueue.Contains(element)) return false;
            instance.m_GraphicRebuildQueue.Add(element);
            return true;
        }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            instance.m_LayoutRebuildQueue.Remove(element);
            instance.m_GraphicRebuildQueue.Remove(element);
        }

        public static bool IsRebuildingLayout() => instance.m_PerformingLayoutUpdate;
        public static bool IsRebuildingGraphics() => instance.m_PerformingGraphicUpdate;
    }
}
