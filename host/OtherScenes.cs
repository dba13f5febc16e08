using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>The scenes that start on their own: the loading scene and the two GUI demos; the interactive ad's placeholder.</summary>
    static class OtherScenes
    {
        public static void BuildLoading()
        {
            Cam("LoadingCamera", "MainCamera");
            var root = Obj("Loading");
            Add<GoogleTagManagerPlugin>(root);
            Text(Obj("LoadingText", root.transform), "LOADING");
            var checker = Add<UrlCountryChecker>(root);
            Add<LoadingSceneManager>(root, m =>
            {
                m.interactiveAdSceneName = "InteractiveAd";
                m.FTLSceneName = "GameScene";
                m.countryChecker = checker;
            });
        }

        /// <summary>
        /// A blank placeholder (a camera only) for the interactive ad that Loading opens where the
        /// country allows it: no script of the game belongs to that scene.
        /// </summary>
        public static void BuildInteractiveAd() => Cam("InteractiveAdCamera", "MainCamera");

        public static void BuildFlurryExample()
        {
            Cam("FlurryCamera", "MainCamera");
            var output = Text(Obj("Output"), "Flurry");
            Add<FlurryExample>(Obj("FlurryExample"), f => { f.outputTextMesh = output; f.apiKey = "YOUR_FLURRY_API_KEY"; });
        }

        public static void BuildMobilecoreExample()
        {
            Cam("MobilecoreCamera", "MainCamera");
            Add<MobilecoreExample>(Obj("MobilecoreExample"));
        }
    }
}
