/*
 * Tracks progress toward unlocking tiles in sequence, keeping accumulated score and per-tile
 * unlock flags in PlayerPrefs so they persist between sessions. The next tile is the first entry
 * in m_allTiles not yet unlocked. Progress grows from the game score or as a fraction of that
 * tile's threshold. Unlocking marks the tile, sets the per-turn flag and zeroes progress.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class TileMap
{
    public Tile m_tile;
    public int m_scoreToUnlock;

    [HideInInspector] public int m_mapId;
    [HideInInspector]
    public bool IsUnlocked
    {
        get
        {
            // A tile counts as unlocked if its key exists, whatever value it holds, or if its
            // threshold is zero or negative.
            return PlayerPrefs.HasKey("__is_unlocked" + m_tile.m_id) || (m_scoreToUnlock <= 0);
        }
        set
        {
            // Assigning false does nothing, so a stored unlock is never removed through this
            // property.
            if (value == true)
                PlayerPrefs.SetInt("__is_unlocked" + m_tile.m_id, 1);
        }
    }
}

public class TilesUnlocker : MonoBehaviour
{
    [HideInInspector] public bool DEBUG_fastUnlock;
    [HideInInspector] public bool DEBUG_allUnlocked;
    [HideInInspector] public bool DEBUG_sequenceObstacles;

    protected static int DEBUG_sequenceCounter = 1;

    public TileMap[] m_allTiles = new TileMap[0];

    public bool p_tileUnlockedInTurn { get; set; }
    public TileMap TileToUnlock
    {
        get
        {
            // Yields null once every tile is unlocked.
            return m_allTiles.FirstOrDefault(v => v.IsUnlocked == false);
        }
    }

    public int ProgressScore
    {
        get
        {
            return PlayerPrefs.GetInt("ProgressScore", 0);
        }
        private set
        {
            PlayerPrefs.SetInt("ProgressScore", value);
        }
    }

    public void Awake()
    {
        p_tileUnlockedInTurn = false;

        GameManager.OnGameRestart += () =>
        {
            p_tileUnlockedInTurn = false;
        };

        for (int i = 0; i < m_allTiles.Length; i++)
        {
            m_allTiles[i].m_mapId = i;

            if (DEBUG_allUnlocked == true)
                 m_allTiles[i].m_scoreToUnlock = -10;
        }
    }

    public void UpdateProgressScore()
    {
        ProgressScore += SingletonPerScene<StatsManager>.Instance.Score;
    }

    public void UpdateProgressToUnlock()
    {
        ProgressScore = TileToUnlock.m_scoreToUnlock;
    }

    public void UpdateProgressByPercent(float percent)
    {
        // Example: threshold 200 and percent 0.25 add 50; Convert.ToInt32 rounds to nearest, with
        // halves going to even.
        ProgressScore += Convert.ToInt32((DEBUG_fastUnlock == true ? 50f : TileToUnlock.m_scoreToUnlock) * percent);
    }

    public bool UnlockNextTileAndResetProgress()
    {
        if (ProgressScore >= TileToUnlock.m_scoreToUnlock || DEBUG_fastUnlock == true && ProgressScore >= 30)
        {
            // The chained assignment stores the unlock and records it for this turn in one step.
            p_tileUnlockedInTurn = TileToUnlock.IsUnlocked = true;
            ProgressScore = 0;

            return true;
        }

        return false;
    }
}
