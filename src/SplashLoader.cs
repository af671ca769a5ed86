/*
 * Hides the start scene canvas on wake, swaps in a seasonal splash sprite when the season check
 * passes and one is found in Resources, and initializes the resolution module. Update then counts
 * frames: it shows the canvas again on frame 2, and on frame 15 it creates a FirstAwake object
 * under its own parent and destroys itself.
 */
using Melvezo;
using System.Runtime.CompilerServices;
using ZenviRen;
using UnityEngine;

public partial class SplashLoader : MonoBehaviour {
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Awake() {
        startSceneCanvas = gameObject.transform.root.FindChildByName("StartSceneCanvas").gameObject;
        startSceneCanvas.SetActive(false);

        ChangeSplashArt();
        ResolutionModule.StaticInit();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update () {
        if(frameNum == 2) {
            startSceneCanvas.SetActive(true);
        }
        if (frameNum == 15) {
            GameObject FirstAwake = new GameObject("FirstAwake", typeof(FirstAwake));
            FirstAwake.transform.SetParent(transform.parent);
            Destroy(gameObject);
        }
        frameNum += 1;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ChangeSplashArt() {
        // The background image is left unchanged when the check fails or no sprite exists at that
        // Resources path.
        if(SeasonalControlModule.VerifyDatesBeforeBundleSettle()) {
            var newImage = Resources.Load<Sprite>("Seasonal/Images/splash_image");

            if (newImage != null) {
                GameObject backgroundImageObject = startSceneCanvas.FindChild("Contents/Background/Image");
                backgroundImageObject.GetComponent<UnityEngine.UI.Image>().sprite = newImage;
            }
        }
        return;
    }

}
