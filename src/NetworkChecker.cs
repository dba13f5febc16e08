/*
 * Keeps a connectivity flag current by trying to open a web page on a background thread, repeating
 * 120 seconds after a success and 45 seconds after a failure. Update counts the cooldown down on
 * the main thread and starts a check once it drops below zero, which happens on the first frame
 * because the cooldown starts at 0.
 */
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

public class NetworkChecker : SingletonPerScene<NetworkChecker>
{
    private const int COOLDOWN_CONFIRM_DURATION = 120;
    private const int COOLDOWN_DENY_DURATION = 45;

    private volatile bool m_isConnectedToInternet;

	public bool p_isConnectedToInternet
	{
		get
		{
			return m_isConnectedToInternet;											
		}
	}

	private volatile float m_cooldownTime;

	private void Update()
	{
		lock (this) m_cooldownTime -= Time.unscaledDeltaTime;

		if (m_cooldownTime < 0)
		{
			Debug.Log("Internet request, prev status: " + p_isConnectedToInternet);
			// A large value keeps further checks from starting while the worker runs; the worker
			// replaces it when it finishes.
			m_cooldownTime = 9999999;
			DetermineNetworkReachability();
		}
	}

	private void NetworkReachabilityWorker()
    {
        WebClient webClient = null;
        Stream stream = null;

        try
        {
            webClient = new WebClient();
            stream = webClient.OpenRead("http://www.google.com");
            m_isConnectedToInternet = true;
        }
        catch (WebException)
        {
            // Only a WebException marks the device offline.
            m_isConnectedToInternet = false;
		}
		finally
		{
            if (webClient != null)
                webClient.Dispose();
            if (stream != null)
                stream.Dispose();
			// Runs whether or not the request succeeded, so the countdown restarts after every
			// completed check.
			lock (this) m_cooldownTime = m_isConnectedToInternet ? COOLDOWN_CONFIRM_DURATION : COOLDOWN_DENY_DURATION;
		}
    }

    private void DetermineNetworkReachability()
    {
        Thread workerThread = new Thread(NetworkReachabilityWorker);
        workerThread.Start();
    }
}
