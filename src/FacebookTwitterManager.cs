/*
 * Shares the player's high score either through an Android share intent aimed at Twitter or
 * through a Facebook feed post. The static OnSocialActivityShow event gets true when a share
 * screen opens and false after control returns, through InvokeActions. The Facebook SDK is
 * initialised on the first game over; posting needs a login, which FBLoginAndPost starts, and
 * LoginCallback posts on success. While a login is pending, a five-second timer re-runs
 * initialisation unless the callback cancels it first.
 */
using Facebook;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FacebookTwitterManager : SingletonPerScene<FacebookTwitterManager> {

    protected bool m_fblogingNow = false;
    bool m_fbInitialized = false;
    bool m_intentShown = false;

	//statics
    public static Action<bool> OnSocialActivityShow;

    void Awake() {
        base.Awake();
        // The handler stays on the static event; the flag limits SDK initialisation to the first
        // game over.
        GameManager.OnGameOver += () =>
        {
            if(!m_fbInitialized) {
                CallFBInit();
            }

            m_fbInitialized = true;
        };
    }

    public void PostTwitter() {
        if(OnSocialActivityShow != null) {
            OnSocialActivityShow(true);
        }
        // Marks the intent so the next resume from pause reports the share screen as closed.
        m_intentShown = true;
        AndroidSocialGate.StartShareIntent("Share your score to friends", "My score in Follow The Line 2 is " + StatsManager.Instance.HighScore + ", can you beat me ?", "twi");
    }

    void OnApplicationPause(bool pause) {
        // No callback is registered for the intent, so resuming after it is what reports the share
        // screen closed.
        if(!pause && m_intentShown) {
            m_intentShown = false;
            StartCoroutine(InvokeActions());
        }
    }

    void OnDestroy() {
        // The event is static and outlives the scene, so replacing it with an empty delegate drops
        // every subscriber when this object is destroyed.
        OnSocialActivityShow = delegate {};
    }

    public void FBLoginAndPost() {
        // m_fblogingNow blocks a second login while one is pending; resetLoging clears it whenever
        // LoginCallback runs.
        if (m_fblogingNow) {
            return;
        }
        //First login
        if (FB.IsInitialized && FB.IsLoggedIn) {
            Post();
        }
        else {
            m_fblogingNow = true;
            CallFBLogin();
        }
    }

    protected void CallFBLogout() {
        FB.Logout();
    }

    protected virtual void OnInitComplete() {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
    }

    protected virtual void OnHideUnity(bool isGameShown) {
        Debug.Log("Is game showing? " + isGameShown);
    }

    protected virtual void LoginCallback(FBResult result) {
        if (result.Error != null) {
            Debug.LogError("Error Response:\n" + result.Error);
        }
        else if (!FB.IsLoggedIn) {
            Debug.Log("Login cancelled by Player");
        }
        else {
            Debug.Log("Login was successful!");
            Post();
        }

        // Runs for error, cancel and success alike, so the guard and the pending reinit timer are
        // cleared in each case.
        resetLoging();
    }

    void CallFBInit() {
        FB.Init(OnInitComplete, OnHideUnity);
        Debug.Log("init");
    }

    void CallFBLogin() {
        FB.Login("", LoginCallback);
        if (OnSocialActivityShow != null) {
            OnSocialActivityShow(true);
        }
        // If no login callback arrives within 5 seconds, ReinitAfterBg calls FB.Init again.
        Invoke("ReinitAfterBg", 5);
    }

    void resetLoging() {
        CancelInvoke("ReinitAfterBg");
        m_fblogingNow = false;
    }

    void ReinitAfterBg() {
        Debug.Log("reinit");
        CallFBInit();
    }

    void Post() {
        if (OnSocialActivityShow != null) {
            OnSocialActivityShow(true);
        }
        var title = "My score in Follow The Line 2 is " + StatsManager.Instance.HighScore + ", can you beat me ?";
        var message = "My score in Follow The Line 2 is " + StatsManager.Instance.HighScore + ", can you beat me ?";
        FB.Feed(
                string.Empty,
                "https://play.google.com/store/apps/details?id=com.telrenex.followtheline2",
                 "Follow The Line 2",
                title,
                message,
                "http://www.telrenex.com/followtheline/FTL_icon_128.png",
                "",
                "",
                "",
                "",
                null,
                (FBResult s) =>
                {
                    // The result is not inspected; any callback reports the share screen closed.
                    StartCoroutine(InvokeActions());
                }
            );
    }

    IEnumerator InvokeActions() {
        // Waits one frame and then half a second before reporting the share screen closed.
        yield return 0;
        yield return new WaitForSeconds(.5f);
        if (OnSocialActivityShow != null) {
            OnSocialActivityShow(false);
        }
    }
}
