/*
 * Registers each buildable scene by name with the engine. The same names are kept, in registration
 * order, in a list that is used to validate scene names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>The scenes the game loads by name, each built in code by its own builder.</summary>
    public static class Scenes
    {
        public static readonly List<string> Names = new List<string>();

        public static void RegisterAll()
        {
            // Clearing first keeps Names free of duplicates when RegisterAll runs again.
            Names.Clear();
            Register("GameScene", GameScene.Build);
            Register("Eula", EulaScene.Build);
            Register("GameOverRank", GameOverRankScene.Build);
            Register("Continue", ContinueScene.Build);
            Register("About", PopupScenes.BuildAbout);
            Register("RateMe", PopupScenes.BuildRateMe);
            Register("LikeMe", PopupScenes.BuildLikeMe);
            Register("Loading", OtherScenes.BuildLoading);
            Register("InteractiveAd", OtherScenes.BuildInteractiveAd);
            Register("FlurryExample", OtherScenes.BuildFlurryExample);
            Register("MobilecoreExample", OtherScenes.BuildMobilecoreExample);
        }

        static void Register(string name, System.Action builder)
        {
            // The list and the engine both get the name, so Names mirrors what was registered.
            Names.Add(name);
            Engine.RegisterScene(name, builder);
        }
    }
}
