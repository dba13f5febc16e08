/*
 * Starts the Loading scene and two demo scenes through HostTest's driver. For the Loading test, a
 * local TCP listener set as HttpClient's default proxy serves the country service's replies. The
 * reply body changes between starts to steer which scene follows. The demo tests tap buttons by
 * label, read the boxes GUI recorded and check that Escape asks the engine to quit.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The Loading scene and the two GUI demos, through the host.</summary>
    public class OtherStartsTests : HostTest
    {
        /// <summary>
        /// Texts of every Box the GUI drew, in drawing order.
        /// </summary>
        static string[] Boxes => GUI.Drawn.Where(d => d.kind == "Box").Select(d => d.text).ToArray();

        [Fact]
        public void TheLoadingSceneChecksThePartnerAndTheCountryThenLoadsTheGame()
        {
            // The country service's answer comes from a proxy on this machine, as http_proxy would set it.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            string body = "{\"country_code\":\"JP\"}";
            // The loop answers one connection at a time with no end, and proxy.Stop in the finally
            // makes the pending accept throw, which ends the task.
            Task.Run(async () =>
            {
                while (true)
                {
                    using var client = await proxy.AcceptTcpClientAsync();
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream);
                    // The request line and headers are read up to the empty line and discarded, so
                    // every request gets the same reply.
                    while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                    // body is read at reply time, so setting it later changes what the next start
                    // receives, and its length counts bytes because the text is ASCII.
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
                }
            });
            try
            {
                Start("Loading");
                m_driver.Wait(1f);
                Assert.Null(GameObject.Find("Loading"));
                Assert.NotNull(GameManager.Instance);
                Assert.Equal("GameScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

                // A country of InteractiveAdCountries opens the interactive ad instead.
                body = "{\"country_code\":\"PL\"}";
                Start("Loading");
                m_driver.Wait(1f);
                Assert.Null(GameObject.Find("Loading"));
                Assert.Equal("InteractiveAd", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

                // An answer that is no JSON counts as a country without the ad.
                body = "<html>Service Unavailable</html>";
                Start("Loading");
                m_driver.Wait(1f);
                // A body that does not parse sends Loading on to GameScene, as JP did.
                Assert.Equal("GameScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
            finally { proxy.Stop(); }
        }

        [Fact]
        public void TheFlurryDemoLogsThroughThePluginAndEndsItsSessionOnQuit()
        {
            Start("FlurryExample");
            m_driver.Tap("Log Event");
            m_driver.Tap("Log Events");
            m_driver.Tap("Set Grender");
            // Each tap adds one line to the Output text, below the first line.
            Assert.Equal("Flurry\nTest Event\nEvent whit parameters\nSetGrender - male", GameObject.Find("Output").GetComponent<TextMesh>().text);

            m_driver.Key(KeyCode.Escape);
            Assert.True(UnityEngine.Engine.QuitRequested);
            // Quitting also destroys the demo's component.
            Assert.Null(Object.FindObjectOfType<FlurryExample>());
        }

        [Fact]
        public void TheMobilecoreDemoShowsTheNetworksAnswersAndQuitsOnBack()
        {
            Start("MobilecoreExample");
            // Before any tap, each of the seven boxes shows a dash.
            Assert.Equal(new[] { "-", "-", "-", "-", "-", "-", "-" }, Boxes);
            foreach (var question in new[] { "Is Direct To Market ready?", "Is Stickee showing?", "Is Stickee showing offers?" })
                m_driver.Tap(question);
            // Each question's box shows the network's answer.
            Assert.All(new[] { Boxes[0], Boxes[2], Boxes[3] }, answer => Assert.Contains(answer, new[] { "True", "False" }));

            m_driver.Key(KeyCode.Escape);
            Assert.True(UnityEngine.Engine.QuitRequested);
        }
    }
}
