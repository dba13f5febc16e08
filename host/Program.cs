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
            Scenes.RegisterAll();
            if (!Scenes.Names.Contains(scene))
            {
                Console.Error.WriteLine("no scene " + scene + "; the scenes: " + string.Join(", ", Scenes.Names));
                return 2;
            }
            driver.Start(scene, data);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!driver.Command(line)) break;
            UnityEngine.PlayerPrefs.Save();
            return 0;
        }
    }
}
