/*
 * Collects a coupon code: Cancel closes the popup, and OK dispatches an InputCoupon message
 * holding the input field's text, leaving the popup open. While the serialized flag is set, Update
 * lifts the frame every frame; the flag then tracks keyboard visibility, and once false the frame
 * drops back to y 0.
 */
using Melvezo;

using UnityEngine;

namespace ZenviRen.UI.Modal
{
	using DG.Tweening;

	using UI;
	using UnityEngine.UI;
	using Sound;
	
	public class InputCouponPopup : BasePopup
	{
		#region Components

		[SceneObject("./Frame")]
		Transform frame;
		[SceneObject("./InputField")]
		InputField inputField;

		[SceneObject("./Button_Cancel")]
		Button cancelButton;        
		[SceneObject("./Button_OK")]
		Button confirmButton;

		#endregion

		#region Processes
        [SerializeField]
        bool useTouchScreenKeyboard;
        protected override void Awake()
		{
			base.Awake();
			cancelButton.onClick.AddListener(() =>
			{
				Close();
				SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject);
			});

			confirmButton.onClick.AddListener(() =>
			{
				InputCoupon message = new InputCoupon();
				
				if (inputField != null)
				{
					message.Coupon = inputField.text;
				}
				message.Dispatch();
				SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject);
			});			
		}

		void Update()
		{            
            if(useTouchScreenKeyboard)
            {

                // Copying visibility here ends the lift on the first frame the keyboard is hidden,
                // and nothing here sets the flag again.
                useTouchScreenKeyboard = TouchScreenKeyboard.visible;
                var keyboard = new ResolutionModule.GetKeyboardHeight();
                float height = keyboard.Query() ? keyboard.Height : 0;
                if (height == 0)
                {
                    RectTransform rectTransform = transform as RectTransform;
                    Rect rect = rectTransform.rect;
                    // Fallback when no height is reported: an 800-high popup lifts the frame by
                    // 200.
                    height = rect.height / 4;
                }
                else
                {
                    // A 600-pixel keyboard lifts the frame by 300.
                    height /= 2;
                }

                frame.localPosition = frame.localPosition.OverrideY(height);
            }
            else
            {
                frame.localPosition = frame.localPosition.OverrideY(0);
            }
		}

		#endregion
		
		public class InputCoupon : MessageBase
		{
			public string Coupon;
		}
	}
}
