/*
 * Checks the rules behind the local notifications, the cross-promotion ads and the content
 * downloads on a running GameScene. Notification conditions and message placeholders are evaluated
 * against StatsManager values the test sets. Custom ads are fed PlayerPrefs strings and image
 * files written by OfferContent, then read after a restart. Downloads point at a copy of the
 * content folder, so the test can remove server files mid-run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CrimsonNotification.Internal;
using PlayFab;
using PlayFab.AdminModels;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules under the notifications, the cross-promotion and the downloads, in a running GameScene.</summary>
    public class PromoRulesTests : HostTest
    {
        [Fact]
        public void NotificationConditionsAndPlaceholdersReadTheGameState()
        {
            StartPlaying();
            // Score 150 and distance 1000 are the values each condition below is compared with.
            StatsManager.Instance.Score = 150;
            StatsManager.Instance.TotalDistance = 1000;
            var game = Object.FindObjectOfType<LocalNotificationFTL2>();
            bool Allowed(string conditions) => game.IsNotificationAllowed(JSON.Parse(conditions));

            // With these values, a _less bound allows the notification when the value is above it
            // and a _more bound when the value is below it, while equality fails both, as 150
            // against 150 and 1000 against 1000 show.
            Assert.True(Allowed(@"{""score_less"":""100"",""score_more"":""200""}"));
            Assert.False(Allowed(@"{""score_more"":""150""}"));
            Assert.False(Allowed(@"{""score_less"":""150""}"));
            Assert.True(Allowed(@"{""total_distance_less"":""999""}"));
            Assert.False(Allowed(@"{""total_distance_more"":""1000""}"));
            Assert.False(Allowed(@"{""all_unlocked"":""true""}"));
            Assert.True(Allowed(@"{""all_unlocked"":""false""}"));

            // Known placeholders take the current values and an unknown one stays as written.
            Assert.Equal("150 1000 150 4 2 [other]", game.GetRealMessage("[score] [total_distance] [points_to_unlock] [unlocked_levels] [to_unlock] [other]"));

            string json = @"{""n1"":{""title"":""T"",""message"":""M"",""title_else"":""TE"",""message_else"":""[to_unlock] left""},
                ""n1_conditions"":{""all_unlocked"":""true""},
                ""n2"":{""title"":""T2"",""message"":""M2""},""n2_conditions"":{""score_more"":""10""}}";
            // n1's all_unlocked condition fails, so its _else title and message are used with
            // [to_unlock] filled as 2, and n2's score_more 10 fails against 150, leaving one
            // entry.
            var list = new ExternalDataParser("EN", json, "n1-1;n2-2", game).GetNotificationList();
            Assert.Single(list);
            Assert.Equal(("TE", "2 left"), (list[0].title, list[0].message));
        }

        /// <summary>
        /// Writes the ad list and game list into PlayerPrefs, and copies a stock image into
        /// dataPath as each game's full-screen and icon image, for the next start to read.
        /// </summary>
        static void OfferContent(string dataPath, params (string game, string id, float probability)[] games)
        {
            var contents = new List<ContentInfo>();
            foreach (var g in games)
                foreach (var kind in new[] { "FullScreen", "Icon" })
                {
                    contents.Add(new ContentInfo { Key = "CustomAds/" + g.game + kind + ".png" });
                    // The final true overwrites any earlier copy.
                    File.Copy(Path.Combine(PlayFabSettings.ContentFolder, "content", "CustomAds", "Racer" + kind + ".png"), Path.Combine(dataPath, g.game + kind + ".png"), true);
                }
            PlayerPrefs.SetString("PLAYFAB_JSON_STRING", SimpleJson.SerializeObject(new GetContentListResult { Contents = contents }));
            PlayerPrefs.SetString("GAMES_INFO_JSON_STRING", "[" + string.Join(",", games.Select(g =>
                $@"{{""GameName"":""{g.game}"",""GameID"":""{g.id}"",""Probability"":""{g.probability}""}}")) + "]");
            PlayerPrefs.Save();
        }

        [Fact]
        public void CustomAdsPickAGameByItsProbabilityAndNeedAllItsFiles()
        {
            StartPlaying();
            // A game at probability 0 and one at 1 make the pick certain for both ad kinds.
            OfferContent(m_dataPath, ("Never", "com.example.never", 0f), ("Always", "com.example.always", 1f));
            Restart();
            m_driver.Wait(0.2f);
            var ads = Object.FindObjectOfType<CustomAdsManager>();
            Assert.Equal(("Always", "Always"), (ads.FullScreenAdsGameName, ads.ButtonAdsGameName));
            Assert.Equal("com.example.always", ads.GetFullScreenGameId());
            Assert.True(ads.CanShowAds());

            // Removing one listed image leaves the set incomplete: after the restart no ad can
            // show, the stored content list is emptied and no full-screen image appears.
            File.Delete(Path.Combine(m_dataPath, "NeverIcon.png"));
            Restart();
            m_driver.Wait(0.2f);
            Assert.False(Object.FindObjectOfType<CustomAdsManager>().CanShowAds());
            Assert.Equal("", PlayerPrefs.GetString("PLAYFAB_JSON_STRING"));
            Assert.Null(GameObject.Find("FullScreenImage"));
        }

        [Fact]
        public void AFailedDownloadIsSkippedAndTheOthersGoOn()
        {
            StartPlaying();
            string server = Path.Combine(m_dataPath, "server");
            // The content is copied to a folder of the test's own, so removing a file there leaves
            // the source content folder untouched.
            foreach (var file in Directory.GetFiles(PlayFabSettings.ContentFolder, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(server, Path.GetRelativePath(PlayFabSettings.ContentFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            PlayFabSettings.ContentFolder = server;
            var playFab = Object.FindObjectOfType<PlayFabManager>();

            playFab.LoadContent();
            // The icon is removed after LoadContent returns but before the wait lets the downloads
            // run.
            File.Delete(Path.Combine(server, "content", "CustomAds", "RacerIcon.png"));
            m_driver.Wait(1f);

            Assert.True(File.Exists(Path.Combine(m_dataPath, "RacerFullScreen.png")));
            Assert.False(File.Exists(Path.Combine(m_dataPath, "RacerIcon.png")));
            // The failed file leaves IsAllDownload false and a warning in the log, while the other
            // file is still saved.
            Assert.False(playFab.IsAllDownload());
            Assert.True(Logged("Warning: "));

            // The next start gets what is still missing.
            File.Copy(Path.Combine(m_dataPath, "RacerFullScreen.png"), Path.Combine(server, "content", "CustomAds", "RacerIcon.png"));
            Restart();
            m_driver.Wait(0.2f);
            // LoadContent is called again on the new scene's manager.
            Object.FindObjectOfType<PlayFabManager>().LoadContent();
            m_driver.Wait(1f);
            Assert.True(File.Exists(Path.Combine(m_dataPath, "RacerIcon.png")));
        }
    }
}
