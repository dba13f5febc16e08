/*
 * Checks the downloaded promotion content and what it drives: the full-screen and button ads on
 * later starts, local notifications scheduled when the app pauses, a start from a notification,
 * and the retention events logged per day since install. DownloadContent plays one round to its
 * end, which makes PlayFabManager fetch the content into PlayerPrefs and the data path. Tests that
 * call it then Restart on the same PlayerPrefs, so the new start finds the content. Pause events
 * come from the driver, and results are read from opened URLs, scheduled notifications,
 * PlayerPrefs and the debug log.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Downloaded content, cross-promotion ads, local notifications and retention, through the host.</summary>
    public class PromoTests : HostTest
    {
        /// <summary>Plays a first round to its end, which makes PlayFabManager download the content.</summary>
        void DownloadContent()
        {
            StartPlaying();
            PressDot();
            DragBy(250, 0);
            // Five seconds after leaving the line give the download time to finish.
            m_driver.Wait(5f);
        }

        static bool ActiveObject(string name) => GameObject.Find(name) != null;

        [Fact]
        public void AfterTheFirstGameOverTheContentIsDownloaded()
        {
            DownloadContent();

            // The game list, content version, notification config and both images all come from
            // the one download.
            Assert.Contains("com.example.racer", PlayerPrefs.GetString("GAMES_INFO_JSON_STRING"));
            Assert.Equal("1", PlayerPrefs.GetString("PLAY_FAB_VERSION"));
            Assert.Contains("racer-launch", PlayerPrefs.GetString("LocalNotificationConfigJSON"));
            Assert.True(File.Exists(Path.Combine(m_dataPath, "RacerFullScreen.png")));
            Assert.True(File.Exists(Path.Combine(m_dataPath, "RacerIcon.png")));
        }

        [Fact]
        public void TheNextStartShowsTheCrossPromotionAds()
        {
            StartPlaying();
            // Before any download, none of the ad objects exist.
            Assert.False(ActiveObject("FullScreenImage"));
            Assert.False(ActiveObject("Content"));
            Assert.False(ActiveObject("RacerAdButton"));

            DownloadContent();
            Restart();
            m_driver.Wait(0.5f);
            Assert.True(ActiveObject("FullScreenImage"));
            // While the full-screen ad shows, the score camera is off, and tapping the ad turns it
            // back on.
            Assert.False(GameObject.FindWithTag("ScoreCamera").GetComponent<Camera>().enabled);

            m_driver.Tap("FullScreenImage");
            Assert.Contains("market://details?id=com.example.racer", Application.OpenedUrls);
            Assert.False(ActiveObject("FullScreenImage"));
            Assert.True(GameObject.FindWithTag("ScoreCamera").GetComponent<Camera>().enabled);

            Assert.True(ActiveObject("Content"));
            // The icon's material has its texture set from the downloaded image.
            Assert.NotNull(GameObject.Find("Icon").GetComponent<SpriteRenderer>().material.GetTexture("_ImageTex"));
            // Cleared so the next assertion sees only the button's URL.
            Application.OpenedUrls.Clear();
            m_driver.Tap("RacerAdButton");
            Assert.Equal(new[] { "market://details?id=com.example.racer" }, Application.OpenedUrls);

            Restart();
            m_driver.Wait(0.5f);
            // Each restart shows the full-screen ad again, and its close button hides it.
            m_driver.Tap("CloseFullScreen");
            Assert.False(ActiveObject("FullScreenImage"));

            Restart();
            m_driver.Wait(0.5f);
            // Escape while the full-screen ad shows closes the ad instead of quitting.
            m_driver.Key(KeyCode.Escape);
            Assert.False(ActiveObject("FullScreenImage"));
            Assert.False(UnityEngine.Engine.QuitRequested);
        }

        [Fact]
        public void EscapeWithoutAFullScreenAdQuits()
        {
            StartPlaying();
            m_driver.Key(KeyCode.Escape);
            Assert.True(UnityEngine.Engine.QuitRequested);
        }

        [Fact]
        public void APauseSchedulesTheNotificationsAndAResumeCancelsThem()
        {
            DownloadContent();
            var notifications = SA_Singleton<AndroidNotificationManager>.Instance.Scheduled;

            m_driver.Pause(true);
            // Pausing schedules three notifications with ids 0 to 2, timed in seconds: the first
            // one day out, the second three days out.
            Assert.Equal(new[] { 0, 1, 2 }, notifications.Select(n => n.Id));
            Assert.Equal(86400, notifications[0].Time);
            Assert.Equal("Your best is 0. Can you beat it?", notifications[0].Message);
            Assert.Equal(3 * 86400, notifications[1].Time);
            // The second message carries the points still missing to 150.
            Assert.Equal("Only " + (150 - StatsManager.Instance.Score) + " points to the next segment!", notifications[1].Message);
            Assert.Equal("Try Racer, out now", notifications[2].Message);

            m_driver.Pause(false);
            Assert.Empty(notifications);
        }

        [Fact]
        public void AStartFromThePromotionOpensItsStorePageOnce()
        {
            DownloadContent();
            m_driver.Pause(true);
            // The restart acts as a launch from notification id 2, the promotion one that the
            // pause above scheduled.
            Environment.SetEnvironmentVariable("LAUNCH_NOTIFICATION_ID", "2");
            try
            {
                Restart();
                m_driver.Wait(0.5f);
            }
            finally { Environment.SetEnvironmentVariable("LAUNCH_NOTIFICATION_ID", null); }

            // The store page opens exactly once for that launch.
            Assert.Equal(1, Application.OpenedUrls.Count(u => u == "market://details?id=com.example.racer"));
            m_driver.Pause(true);
            // The next pause schedules only two notifications.
            Assert.Equal(2, SA_Singleton<AndroidNotificationManager>.Instance.Scheduled.Count);
        }

        [Fact]
        public void RetentionIsReportedOnceADay()
        {
            StartPlaying();
            // The first start logs the DX event with value 0 and a D0 event.
            Assert.True(Logged("category=DX action=DX label=DX value=0"));
            Assert.True(Logged("category=D0"));

            Restart();
            m_driver.Wait(0.5f);
            // A second start right after logs no DX event.
            Assert.False(Logged("category=DX"));

            StatsManager.Instance.TotalDistance = 1234;
            StatsManager.Instance.SaveTotalDistanceToPrefs();
            // An install time three days and an hour back makes the next start day 3, so DX logs 3
            // and D3 logs the saved total distance of 1234.
            PlayerPrefs.SetString("_installTime", DateTime.UtcNow.AddDays(-3).AddHours(-1).Ticks.ToString());
            Restart();
            m_driver.Wait(0.5f);
            Assert.True(Logged("category=DX action=DX label=DX value=3"));
            Assert.True(Logged("category=D3 action=D3 label=D3 value=1234"));
        }
    }
}
