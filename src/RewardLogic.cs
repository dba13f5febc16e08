/*
 * Picks a bonus to offer after a round from tuning values in ParameterCustomizer, a progress
 * fraction and random rolls. It also tracks a timed double-multiplier bonus through a start time
 * saved in PlayerPrefs. DetermineRewardType stores the progress and tries unlock-now, fast-forward
 * and double-multiplier in that priority. The result is kept in p_rewardType, which SetForceState
 * can overwrite without any checks.
 */
using UnityEngine;
using System;

public class RewardLogic
{
    public enum RewardType
    {
        Nothing = 0,
        DoubleMultipler = 1,
        FastForward = 2,
        UnlockNow = 3
    }

    private ParameterCustomizer m_paramCustomizer;
    /// <summary>
    /// Stays -1 until DetermineRewardType first runs.
    /// </summary>
    private float m_progressPercent = -1;

	public RewardLogic()
    {
        m_paramCustomizer = new ParameterCustomizer();
	}

    public RewardType p_rewardType
    {
        get;
        private set;
    }

    public RewardType DetermineRewardType(float progressPercent)
    {
        m_progressPercent = progressPercent;
        p_rewardType = RewardType.Nothing;

        if (UnlockNowCondition())
        {
            p_rewardType = RewardType.UnlockNow;
        }
        else if (FastForwardCondition())
        {
            p_rewardType = RewardType.FastForward;
        }
        else if (DoubleMultiplerCondition())
        {
            p_rewardType = RewardType.DoubleMultipler;
        }

        return p_rewardType;
    }

    public void SetForceState(RewardType rewardType)
    {
        p_rewardType = rewardType;
    }
    
    /// <summary>
    /// Rolls its own random value, so each condition is an independent chance. Full progress (about
    /// 1) never qualifies, and the allowed progress band switches to the x2 limits while the double
    /// multiplier is running.
    /// </summary>
    private bool UnlockNowCondition()
    {
		float randValue = UnityEngine.Random.value;
        return (m_paramCustomizer.p_unlockNowProbability > randValue && 
				!Mathf.Approximately(m_progressPercent,1) && 
				(
					(!IsDoubleMultiplerOn() && m_paramCustomizer.p_unlockNowDownLevel < m_progressPercent && m_paramCustomizer.p_unlockNowUpLevel > m_progressPercent)
			     ||	
					(IsDoubleMultiplerOn() && m_paramCustomizer.p_unlockNowDownLevelx2 < m_progressPercent && m_paramCustomizer.p_unlockNowUpLevelx2 > m_progressPercent)
				)
				);
    }

    private bool FastForwardCondition()
    {
		float randValue = UnityEngine.Random.value;
		Debug.Log("Random "+ randValue);
		
        return (m_paramCustomizer.p_victoryRewardType == 1 &&
        	m_paramCustomizer.p_fastForwardProbability > randValue && 
        	m_paramCustomizer.p_fastForwardDownLevel < m_progressPercent &&
        	m_paramCustomizer.p_fastForwardUpLevel > m_progressPercent);
    }

    private bool DoubleMultiplerCondition()
    {
        return (m_paramCustomizer.p_victoryRewardType == 0 &&
			!IsDoubleMultiplerOn() );
    }



    public float GetFastForwardUnlockPercent()
    {
        return m_paramCustomizer.p_fastForwardUnlockPercent;
    }

    public bool IsDoubleMultiplerOn()
    {
		return DoubleMultiplerTimeLeft() >= 0;
    }

	/// <summary>
	/// Returns the configured length minus the seconds since the saved start; with a 300 s length
	/// started 120 s ago it returns 180. With no saved start, the elapsed time is huge and the
	/// result negative, so IsDoubleMultiplerOn is false; exactly 0 still counts as on.
	/// </summary>
	public long DoubleMultiplerTimeLeft()
	{
		var doubleMultiplerStartsTime = Int64.Parse(PlayerPrefs.GetString("__x2", "0"));
		TimeSpan ts1 = new TimeSpan(DateTime.UtcNow.Ticks - doubleMultiplerStartsTime);
		return Convert.ToInt64(m_paramCustomizer.p_doubleMultiplerSecLength - ts1.TotalSeconds);
	}

    public void SetDoubleMultiplerTimer()
    {
        var current = DateTime.UtcNow.Ticks;
        PlayerPrefs.SetString("__x2", current.ToString());
	}
}
