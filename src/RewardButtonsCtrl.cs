/*
 * Shows at most one of three reward buttons to match a reward type. Taps are forwarded to
 * GameManager with a 1.5-second cooldown.
 */
using UnityEngine;

public class RewardButtonsCtrl : MonoBehaviour {

    public GameObject m_unlockNowBtn;
    public GameObject m_doubleBtn;
    public GameObject m_fastForwardBtn;

    /// <summary>
    /// Starts far in the past, so the first tap passes the cooldown check, since Time.time is never
    /// below -98.5.
    /// </summary>
    private float m_touchTime = -100f;

    public void SetButtonType(RewardLogic.RewardType rewardType)
    {

        // Turns all three off first, so the switch only has to enable one. Nothing and unmatched
        // types leave all three hidden.
        m_unlockNowBtn.SetActive(false);
        m_doubleBtn.SetActive(false);
        m_fastForwardBtn.SetActive(false);

        switch (rewardType)
        {
            case RewardLogic.RewardType.DoubleMultipler:
                m_doubleBtn.SetActive(true);
                break;
            case RewardLogic.RewardType.FastForward:
                m_fastForwardBtn.SetActive(true);
                break;
            case RewardLogic.RewardType.UnlockNow:
                m_unlockNowBtn.SetActive(true);
                break;
            case RewardLogic.RewardType.Nothing:
                break;
            default:
                break;
        }
    }

    public void HideButtons()
    {
        m_unlockNowBtn.SetActive(false);
        m_doubleBtn.SetActive(false);
        m_fastForwardBtn.SetActive(false);
    }

    public void OnTouchEnded()
    {
        // Example: a tap at 10.0 s sets m_touchTime to 10.0, so taps up to 11.5 s are dropped and
        // the first tap after that goes through.
        if (Time.time > m_touchTime + 1.5f)
        {
            m_touchTime = Time.time;
            SingletonPerScene<GameManager>.Instance.RewardPressed();
        }
    }

}
