/*
 * Toggles animated GIF recording of a camera from a dev key binding or command. It picks a camera
 * and stops any running recording, or else turns the AniGifOptions margins and size settings into
 * a capture area and output size and starts one.
 */
using ZenviRen;
using Melvezo;
using UnityEngine;

public class DevEnvironmentModule : Module
{
	[Injection]
	private AniGifModule aniGifModule;

	[KeyBind(KeyCode.R)]
	[DevCommand("AniGif")]
	private void ToggleRecord()
	{
		// The action does nothing unless left Shift is also held.
		bool isShiftPressed = UnityEngine.Input.GetKey(KeyCode.LeftShift);
		if (!isShiftPressed)
		{
			return;
		}
		// The game camera is tried first and the UI camera second; with neither, the method logs
		// an error and returns before touching the recording state.
		Camera camera = GameObjectEx.Find<Camera>("GameCamera");
		float widthRatio;
		float heightRatio;
		if (camera == null)
		{
			camera = GameObjectEx.Find<Camera>("UI Camera");
			if (camera == null)
			{
				Debug.LogError("No camera exists.");
				return;
			}
		}
		bool isRecording = aniGifModule.IsRecording;
		// A call while recording stops the capture instead of starting a new one.
		if (isRecording)
		{
			UnityEngine.Debug.Log("AniGif: Stop Recording");
			aniGifModule.StopRecording(true);
			return;
		}
		UnityEngine.Debug.Log("AniGif: Start Recording");
		AniGifModule.Options options = new AniGifModule.Options();
		options.Quality = ZenviRen.AniGifOptions.Quality;
		options.FrameRate = ZenviRen.AniGifOptions.FrameRate;
		options.Repeat = ZenviRen.AniGifOptions.Repeat;
		// In Ratio mode the margins are fractions of the screen. For example, margins of 0.1 left
		// and right on a 1920-pixel screen give a width ratio of 0.8 and an output width of 1536.
		if (ZenviRen.AniGifOptions.CaptureMode == GifCaptureMode.Ratio)
		{
			options.Area = new RectF(ZenviRen.AniGifOptions.MarginLeft, ZenviRen.AniGifOptions.MarginTop, 1f - ZenviRen.AniGifOptions.MarginRight, 1f - ZenviRen.AniGifOptions.MarginBottom);
			widthRatio = 1f - ZenviRen.AniGifOptions.MarginLeft - ZenviRen.AniGifOptions.MarginRight;
			heightRatio = 1f - ZenviRen.AniGifOptions.MarginTop - ZenviRen.AniGifOptions.MarginBottom;
			options.Size.x = (int)((float)Screen.width * widthRatio);
			options.Size.y = (int)((float)Screen.height * heightRatio);
		}
		else
		{
			// Otherwise the margins are pixels, divided by the screen size for the area: a
			// 100-pixel left margin on a 1000-pixel screen is 0.1, and 100-pixel side margins
			// leave an 800-pixel width.
			float leftRatio = ZenviRen.AniGifOptions.MarginLeft / (float)Screen.width;
			float topRatio = ZenviRen.AniGifOptions.MarginTop / (float)Screen.height;
			float rightRatio = ZenviRen.AniGifOptions.MarginRight / (float)Screen.width;
			float bottomRatio = ZenviRen.AniGifOptions.MarginBottom / (float)Screen.height;
			options.Area = new RectF(leftRatio, topRatio, 1f - rightRatio, 1f - bottomRatio);
			options.Size.x = (int)((float)Screen.width - ZenviRen.AniGifOptions.MarginLeft - ZenviRen.AniGifOptions.MarginRight);
			options.Size.y = (int)((float)Screen.height - ZenviRen.AniGifOptions.MarginTop - ZenviRen.AniGifOptions.MarginBottom);
		}
		// A nonzero image width or height replaces the size computed from the margins, each axis
		// separately.
		if (ZenviRen.AniGifOptions.ImageWidth != 0)
		{
			options.Size.x = ZenviRen.AniGifOptions.ImageWidth;
		}
		if (ZenviRen.AniGifOptions.ImageHeight != 0)
		{
			options.Size.y = ZenviRen.AniGifOptions.ImageHeight;
		}
		aniGifModule.StartRecording(camera, options);
	}
}
