/*
 * On release, runs a login, leaderboard or social-posting action chosen by m_buttonType, and logs
 * an analytics event first for the first four types. When m_targetScalePercent is not about 1,
 * pressing or resuming starts ScaleButton. ScaleButton eases the transform to that scale, holds
 * while m_buttonReleased is false, and eases back once an end or cancel sets it true. While the
 * coroutine runs, the other MonoBehaviours on the object are disabled and re-enabled at its end.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class SocialButtons : GUIBase
{
    public enum ButtonType
    {
        GameCenter,
        Leaderboards,
        Facebook,
        Twitter, 
        Leaderboards_best,
        Leaderboards_total
    }

    public ButtonType m_buttonType;

    private bool m_buttonReleased;

    public float m_targetScalePercent = 1f;
    /// <summary>
    /// Sentinel meaning no start scale has been captured yet. ScaleButton stores the real local
    /// scale the first time it runs, so a restart in mid-animation scales from the original size,
    /// not from a shrunken one.
    /// </summary>
    private Vector3 m_startScale = Vector3.one * 100f;

    private void Awake()
    {

    }

    public override void OnClickEnded()
    {
        base.OnClickEnded();

        switch (m_buttonType)
        {
            case ButtonType.GameCenter:
                GoogleAnalyticsV4.instance.LogEvent("GameCenterClick", "GameCenterClick", string.Empty, 0);
                SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.Login();
                break;
            case ButtonType.Leaderboards:
                GoogleAnalyticsV4.instance.LogEvent("LeaderboardClick", "LeaderboardClick", string.Empty, 0);
                SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ShowLeaderboards();
                break;
            case ButtonType.Facebook:
                GoogleAnalyticsV4.instance.LogEvent("FacebookClick", "FacebookClick", string.Empty, 0);
                SingletonPerScene<FacebookTwitterManager>.Instance.FBLoginAndPost();
                break;
            case ButtonType.Twitter:
                GoogleAnalyticsV4.instance.LogEvent("TwitterClick", "TwitterClick", string.Empty, 0);
                SingletonPerScene<FacebookTwitterManager>.Instance.PostTwitter();
                break;
            case ButtonType.Leaderboards_best:
                SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ShowLeaderboards(RCLeaderboard.BEST);
                break;
            case ButtonType.Leaderboards_total:
                SingletonPerScene<RankingCloudAdapter>.Instance.p_rankingInstance.ShowLeaderboards(RCLeaderboard.TOTAL);
                break;
            default:
                break;
        }

        // Set after the action, so a running ScaleButton leaves its hold loop and scales back to
        // normal size.
        m_buttonReleased = true;
    }

    public override void OnClickResumed()
    {
        base.OnClickResumed();
        m_buttonReleased = false;
        DoButtonScale();
    }

    public override void OnClickCanceled()
    {
        base.OnClickCanceled();
        m_buttonReleased = true;
    }


    public override void OnClickBegan()
    {
        base.OnClickBegan();
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch);
        DoButtonScale();
    }
    void DoButtonScale()
    {
        // Stopping and restarting the coroutine by name drops any half-finished scale-back before
        // a new press animation starts.
        m_buttonReleased = false;
        if (!Mathf.Approximately(1f, m_targetScalePercent))
        {
            StopCoroutine("ScaleButton");
            StartCoroutine("ScaleButton");
        }
    }

    IEnumerator ScaleButton()
    {
        // Collects every other MonoBehaviour on this object so the same list can be re-enabled
        // when the animation ends.
        List<MonoBehaviour> monoBehavioursToBlock = GetComponents<MonoBehaviour>().Where(v => v != this).ToList();
        monoBehavioursToBlock.ForEach(behaviour => behaviour.enabled = false);

        float t = 0f;
        if (m_startScale == Vector3.one * 100f)
        {
            m_startScale = transform.localScale;
        }
        while (t <= 1f)
        {
            // Dividing by 0.12 makes the press phase take about 0.12 s. At 60 fps, t grows by
            // about 0.139 per frame and passes 1 after 8 frames. Lerp clamps t, so the last step
            // lands exactly on the target scale.
            t += Time.deltaTime / 0.12f;
            transform.localScale = m_startScale * Mathf.Lerp(1f, m_targetScalePercent, t);
            yield return 0;
        }

        while (!m_buttonReleased) yield return 0; //For menubuttons

        t = 0f;
        // The release phase takes about 0.18 s. A resume during it sets m_buttonReleased false and
        // restarts the coroutine through DoButtonScale.
        while (t <= 1f && m_buttonReleased)
        {
            t += Time.deltaTime / 0.18f;
            transform.localScale = m_startScale * Mathf.Lerp(m_targetScalePercent, 1f, t);
            yield return 0;
        }

        monoBehavioursToBlock.ForEach(behaviour => behaviour.enabled = true);
    }
}
