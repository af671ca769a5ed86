/*
 * Forwards a camera's OnRenderImage callback as a reusable Rendered message carrying the camera
 * and the source and destination textures. Awake caches the Camera once. Each render fills the
 * single message, delivers it, then clears the texture references so the message does not hold
 * them between frames. The static Enable and Disable helpers attach, set the receiver on, switch
 * off or remove the component on a target object.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/Assistant/RenderImageAssistant")]
    public class RenderImageAssistant : UnityAssistantBase
    {
        /// <summary>
        /// One Rendered instance is reused for every frame instead of being allocated per callback,
        /// so Source and Dest hold values only while Deliver runs.
        /// </summary>
        public class Rendered : MessageBase { public Camera Camera; public RenderTexture Source; public RenderTexture Dest; } Rendered renderedMsg = new Rendered();

        //////////////////////////////////////////////////////////////////////////
        #region Unity Callbacks
        protected override void Awake()
        {
            base.Awake();
            // Looked up once and never refreshed; it stays null if this object has no Camera.
            renderedMsg.Camera = GetComponent<Camera>();
        }

        void OnRenderImage(RenderTexture source, RenderTexture dest)
        {
            renderedMsg.Source = source;
            renderedMsg.Dest = dest;
            Deliver(renderedMsg);
            renderedMsg.Source = null;
            renderedMsg.Dest = null;
        }
        #endregion

        //////////////////////////////////////////////////////////////////////////
        #region Support Methods
        /// <summary>
        /// 指定したゲームオブジェクトにRenderImageAssistantを取り付け
        /// </summary>
        public static RenderImageAssistant Enable(GameObject gameObj, object receiver = null)
        {
            // Goes through the transform so both overloads share the Component path.
            return Enable(gameObj.transform, receiver);
        }

        public static RenderImageAssistant Enable(Component compo, object receiver = null)
        {
            RenderImageAssistant _assistant = compo.GetOrAddComponent<RenderImageAssistant>();
            _assistant.MessageReceiver = receiver;
            // Set explicitly because an earlier Disable may have left the component switched off.
            _assistant.enabled = true;
            return _assistant;
        }

        public static bool Disable(GameObject gameObj, bool destroyComponent = false)
        {
            return Disable(gameObj.transform, destroyComponent);
        }

        public static bool Disable(Component compo, bool destroyComponent = false)
        {
            var _assistant = compo.GetComponent<RenderImageAssistant>();
            // Nothing is changed when no assistant is attached, and the caller is told so by
            // false.
            if (_assistant == null)
                return false;

            _assistant.MessageReceiver = null;
            // A zero delay destroys the component at the end of the current frame; otherwise it is
            // only disabled and can be reused by a later Enable.
            if (destroyComponent)
                Destroy(_assistant, 0);
            else
                _assistant.enabled = false;
            return true;
        }
        #endregion
    }
}
