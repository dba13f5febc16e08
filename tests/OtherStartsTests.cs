using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The Loading scene and the two GUI demos, through the host.</summary>
    public class OtherStartsTests : HostTest
    {
        static string[] Boxes => GUI.Drawn.Where(d => d.kind == "Box").Select(d => d.text).ToArray();

        [Fact]
        public void TheLoadingSceneChecksThePartnerAndTheCountryThenLoadsTheGame()
        {
            Start("Loading");
            m_driver.Wait(1f);
            Assert.Null(GameObject.Find("Loading"));
            Assert.NotNull(GameManager.Instance);
            Assert.Equal("GameScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.False(PlayerPrefs.HasKey("WasInstalled-com.company.example"));
        }

        [Fact]
        public void TheFlurryDemoLogsThroughThePluginAndEndsItsSessionOnQuit()
        {
            Start("FlurryExample");
            m_driver.Tap("Log Event");
            m_driver.Tap("Log Events");
            m_driver.Tap("Set Grender");
            Assert.Equal("Flurry\nTest Event\nEvent whit parameters\nSetGrender - male", GameObject.Find("Output").GetComponent<TextMesh>().text);

            m_driver.Key(KeyCode.Escape);
            Assert.True(UnityEngine.Engine.QuitRequested);
            Assert.Null(Object.FindObjectOfType<FlurryExample>());
        }

        [Fact]
        public void TheMobilecoreDemoAsksTheNetworkAndShowsItsAnswers()
        {
            Start("MobilecoreExample");
            Assert.Equal(new[] { "-", "-", "-", "-", "-", "-", "-" }, Boxes);
            foreach (var button in new[] { "Show Interstitial", "Direct To Market", "show Stickee", "hide Stickee" })
            {
                m_driver.Tap(button);
                Assert.True(Logged("Mobilecore: " + button.Replace("show S", "ShowS").Replace("hide S", "HideS").Replace(" ", "")));
            }
            foreach (var question in new[] { "Is Direct To Market ready?", "Is Stickee showing?", "Is Stickee showing offers?" })
                m_driver.Tap(question);
            Assert.Equal(new[] { "False", "-", "False", "False", "-", "-", "-" }, Boxes);

            m_driver.Key(KeyCode.Escape);
            Assert.True(Logged("Mobilecore: OnBackPressed"));
            Assert.True(UnityEngine.Engine.QuitRequested);
        }
    }
}
