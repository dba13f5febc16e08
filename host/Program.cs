/*
 * Runs the host from the command line. It picks a scene (GameScene by default) and a data folder,
 * then checks the scene name, GAME_DEBUG and GAME_LANGUAGE. If all pass, it starts the driver and
 * feeds it lines from standard input as commands.
 */
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        /// <summary>dotnet run --project host -- [SCENE]; commands one a line on standard input.</summary>
        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "GameScene";
            string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data");
            var driver = new Driver();
            // Each later check overwrites error, so only the last failing check is reported.
            string error = !Scenes.Names.Contains(scene) ? "no scene " + scene + "; the scenes: " + string.Join(", ", Scenes.Names) : null;
            GameScene.DebugModes(out string unknownMode);
            if (unknownMode != null) error = "GAME_DEBUG: unknown entry " + unknownMode;
            string language = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
            if (language != null && Driver.DeviceLanguage() == null) error = "GAME_LANGUAGE: unknown language " + language + "; the languages: " + string.Join(", ", Enum.GetNames<UnityEngine.SystemLanguage>());
            if (error != null)
            {
                Console.Error.WriteLine(error);
                return 2;
            }
            driver.Start(scene, data);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!driver.Command(line)) break;
            // Reached at end of input or when Command returns false; player prefs are saved before
            // exiting with 0.
            UnityEngine.PlayerPrefs.Save();
            return 0;
        }
    }
}
