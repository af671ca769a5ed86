// Stands in for the YouTube video player plug-in (YoutubePlayer): plain; it cannot resolve YouTube pages here, so a start reports the URL as not ready.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;

public class YoutubePlayer : MonoBehaviour
{
    public enum YoutubeVideoQuality { STANDARD, HD, FULLHD, UHD1440, UHD2160, Low, Medium, High, VeryHigh }

    public string youtubeUrl;
    public YoutubeVideoQuality videoQuality = YoutubeVideoQuality.STANDARD;
    public bool autoPlayOnStart;
    public bool debug;
    public Camera mainCamera;
    public GameObject videoControllerCanvas;
    public VideoPlayer videoPlayer;
    public VideoPlayer audioPlayer;

    public UnityEvent OnVideoStarted = new UnityEvent();
    public UnityEvent OnVideoFinished = new UnityEvent();
    public UnityEvent OnYoutubeUrlAreNotReady = new UnityEvent();
    public UnityEvent OnYoutubeError = new UnityEvent();

    int askedFrame = -1;
    string askedUrl;

    /// <summary>Asks for the video (also run by the engine as the Start message): the page can't be resolved from here, so the not-ready event fires, once a frame for a URL.</summary>
    public void Start()
    {
        if (string.IsNullOrEmpty(youtubeUrl)) return;
        if (askedFrame == Time.frameCount && askedUrl == youtubeUrl) return;
        askedFrame = Time.frameCount; askedUrl = youtubeUrl;
        OnYoutubeUrlAreNotReady.Invoke();
    }

    public void RetryPlayYoutubeVideo() { askedFrame = -1; Start(); }

    public void Stop()
    {
        if (videoPlayer != null) videoPlayer.Stop();
        if (audioPlayer != null) audioPlayer.Stop();
    }
}
