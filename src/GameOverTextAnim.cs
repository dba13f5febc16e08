using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Class for actions related to GameOver label animations
/// </summary>
public class GameOverTextAnim : Effects
{
	//Score word animations
	[SerializeField]
	private List<TextMesh> m_totalDistanceLabels;  //TextMesh containing total collected distance information
	[SerializeField]
	private TextMesh m_scoreLabel;                  //TextMesh containing current collected score information
	[SerializeField]
	private TextMesh m_scoreLabelShadow;            //TextMesh containing current collected score information shadow
	[SerializeField]
	private TextMesh m_bestRankingText;				//TextMesh containing best ranking achieved information
	[SerializeField]
	private TextMesh m_totalRankingText;			//TextMesh containing total ranking information
	[SerializeField]
	private List<TextMesh> m_bestLabels;			//TextMesh containing best score information
	[SerializeField]
	private TextMesh m_bestRank;					//TextMesh containing current best rank information
	[SerializeField]
	private TextMesh m_totalRank;					//TextMesh containing current total rank information
	[SerializeField]
	private float m_bounceMaxDuration;				//Duration of bounce animation
	[SerializeField]
	private float m_singlePointBounceTime;			//Bounce time required for one point
	[SerializeField]
	private Vector3 m_bounceTargetScale;			//Scale of label at Scale Up bounce animation

	public int TotalRank
	{
		set
		{
			m_totalRank.text = FormatRank(value);
		}
	}

    public int TotalDistance
    {
        set
        {
            m_totalDistanceLabels.ForEach((v) =>
            {   //For every total distance label populate if it's active
                if (v.gameObject.activeInHierarchy)
                {
                    v.text = FormatScore(value);
                }
            });
        }
    }

    public int BestRank
    {
        set
        {
            m_bestRank.text = FormatRank(value);
        }
    }

    public int BestScore
    {
        set
        {
            m_bestLabels.ForEach((v) =>
            {   //For every best distance label populate if it's active
                if (v.gameObject.activeInHierarchy)
                {
                    v.text = FormatScore(value);
                }
            });
        }
    }

    public int RunScore
    {
        set
        {
            var scoreText = value.ToString();
            m_scoreLabel.text = scoreText;
            m_scoreLabelShadow.text = scoreText;
        }
    }

    #region Animations
    /// <summary>
    /// Animate total distance label
    /// </summary>
    public IEnumerator BounceAndUpdateRecord()
    {
		var totalDistLabels = this.m_totalDistanceLabels.Where(v => v.gameObject.activeInHierarchy).ToList();
		StartCoroutine(BounceText(m_scoreLabelShadow, 0, SingletonPerScene<StatsManager>.Instance.Score, string.Empty, m_bounceMaxDuration, m_singlePointBounceTime, m_bounceTargetScale));
		StartCoroutine(BounceText(m_scoreLabel, 0, SingletonPerScene<StatsManager>.Instance.Score, string.Empty, m_bounceMaxDuration, m_singlePointBounceTime, m_bounceTargetScale));
		for (int i = 0; i < totalDistLabels.Count; i++)
		{
			if (i == totalDistLabels.Count - 1)
			{
				yield return StartCoroutine(BounceText(totalDistLabels[i], 0, SingletonPerScene<StatsManager>.Instance.TotalDistance, string.Empty, m_bounceMaxDuration, m_singlePointBounceTime, totalDistLabels[i].transform.localScale * 1.2f));
			}
			else
			{
				StartCoroutine(BounceText(totalDistLabels[i], 0, SingletonPerScene<StatsManager>.Instance.TotalDistance, string.Empty, m_bounceMaxDuration, m_singlePointBounceTime, totalDistLabels[i].transform.localScale * 1.2f));
			}
		}
    }
    #endregion
	#region Text Format
	string FormatScore<T>(T val)
	{
		return System.Convert.ToInt32(val).ToString("#,##0");
	}

	string FormatRank(int val)
	{
		string suffix = string.Empty;
		double x = val;
		if (val < 100000 && val % 10 == 1 && val % 100 != 11)
		{
			suffix = "st";
		}
		else if (val < 100000 && val % 10 == 2 && val % 100 != 12)
		{
			suffix = "nd";
		}
		else if (val < 100000 && val % 10 == 3 && val % 100 != 13)
		{
			suffix = "rd";
		}
		else if (val < 100000)
		{
			suffix = "th";
		}
		else
		{
			if (val < 1000000)
			{
				val = val / 1000;
				return string.Format("{0:#,###.#}{1}", val, "k+");
			}
			else
			{
				suffix = "M+";
				x = x / 1000000.0;
			}
		}

		return string.Format("{0:#,###.#}", x) + suffix;
	}
	#endregion
}
