/*
 * Plays background music through the assigned m_mainSource and effects through a second
 * AudioSource that Start adds. Start also ties music to GameManager's start, resume, pause, loss
 * and restart events, so Start must run before any effect is played. A sound on/off flag is kept
 * in PlayerPrefs. The playingForce flag stops a start or resume event from playing music that
 * ForceChangeMusicState has just started.
 */
using UnityEngine;

public class SoundManager : SingletonPerScene<SoundManager>
{
    #region editor members
    
    public AudioSource m_mainSource;
    public AudioClip m_touch;
    public AudioClip m_levelUnlocked;
    public AudioClip m_scoreCount;
    public AudioClip m_gameOver;
    public AudioClip m_personalBest;

    #endregion

    #region properties
    
    /// <summary>
    /// Stored as 1 or 0; a missing key reads as 1, so sound starts out on.
    /// </summary>
    public bool IsSound
    {
        set
        {
            PlayerPrefs.SetInt("__sounds", value ? 1 : 0);
        }
        get
        {
            return (PlayerPrefs.GetInt("__sounds", 1) == 1);
        }
    }

    #endregion

    #region unity methods
    
    void Start()
    {
        m_soundSource = gameObject.AddComponent<AudioSource>();
        GameManager.OnGameStart += () => 
        {
            // Skipping Play here keeps forced music from restarting; the flag is then cleared, so
            // it affects only one event.
            if (IsSound && !playingForce)
            {
                m_mainSource.Play();
            }
            playingForce = false;
        };
        GameManager.OnGameResume += () => 
        {
            if (IsSound && !playingForce)
            {
                m_mainSource.Play();
            }
            playingForce = false;
        };
        GameManager.OnGamePause += () => 
        {
            m_mainSource.Pause();
        };
        GameManager.OnHasLost += () => 
        {
            // The game-over clip goes through the effect source, so stopping the music does not
            // cut it off.
            PlaySound(E_Sound.GameOver);
            m_mainSource.Stop();
        };
        GameManager.OnGameRestart += () => 
        {
            SoundManager.Instance.KillSourceCount();
        };
    }

    #endregion

    #region public methods
    
    public void SetBGMusicPitch(float newPitch)
    {
        m_mainSource.pitch = newPitch;
    }

    public void ForceChangeMusicState(bool play)
    {
        if (IsSound)
        {
            if (play)
            {
                m_mainSource.Play();
            }
            else
            {
                m_mainSource.Pause();
            }
            // Recorded only when sound is on, so the forced state never blocks the next start
            // event while sound is off.
            playingForce = play;
        }
    }

    public void PlayScoreCountOnSource()
    {
        if (IsSound)
        {
            // This sets the clip on the source itself rather than playing a one-shot, so
            // KillSourceCount can stop it and clear it.
            m_soundSource.clip = m_scoreCount;
            m_soundSource.Play();
        }
    }

    public void KillSourceCount()
    {
        m_soundSource.Stop();
        m_soundSource.clip = null;
    }

    public void PlaySound(E_Sound soundType, bool forcePlay = false)
    {
        // With forcePlay set, the clip plays even when sound is off; an E_Sound value with no case
        // plays nothing.
        if (!IsSound && !forcePlay)
        {
            return;
        }
        switch (soundType)
        {
            case E_Sound.GameOver:
                m_soundSource.PlayOneShot(m_gameOver);
                break;
            case E_Sound.PersonalBest:
                m_soundSource.PlayOneShot(m_personalBest);
                break;
            case E_Sound.ScoreCount:
                m_soundSource.PlayOneShot(m_scoreCount);
                break;
            case E_Sound.LevelUnlocked:
                m_soundSource.PlayOneShot(m_levelUnlocked);
                break;
            case E_Sound.Touch:
                m_soundSource.PlayOneShot(m_touch);
                break;
        }
    }
    
    #endregion

    #region private members
    
    private AudioSource m_soundSource;
    private bool playingForce = false;

    #endregion
}
