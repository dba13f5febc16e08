/*
 * A sound toggle that shows one of four objects: sound on or off, each in a pressed or released
 * look. Every refresh reads the current state from SoundManager.IsSound.
 */
using UnityEngine;

public class SoundButton : GUIBase
{
    public GameObject m_soundOff;
    public GameObject m_soundOn;

    public GameObject m_soundOnClicked;
    public GameObject m_soundOffClicked;

    private void Start()
    {
        RefreshSprite(false);
    }

    /// <summary>
    /// Only one of the four objects ends up active. The pair for the other sound state is hidden,
    /// and the current pair shows the pressed or released look.
    /// </summary>
    private void RefreshSprite(bool clicked)
    {
        if (SingletonPerScene<SoundManager>.Instance.IsSound)
        {
            m_soundOff.SetActive(false);
            m_soundOffClicked.SetActive(false);
            m_soundOn.SetActive(!clicked);
            m_soundOnClicked.SetActive(clicked);
        }
        else
        {
            m_soundOff.SetActive(!clicked);
            m_soundOffClicked.SetActive(clicked);
            m_soundOn.SetActive(false);
            m_soundOnClicked.SetActive(false);

        }
    }

    public override void OnClickBegan()
    {
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch, true);
        RefreshSprite(true);
    }

    public override void OnClickEnded()
    {
        bool stateChange = true;
        // XOR with true flips IsSound, so each completed click toggles sound. A canceled press
        // only refreshes the sprites and leaves the state unchanged.
        SingletonPerScene<SoundManager>.Instance.IsSound^= stateChange;
        RefreshSprite(false);
    }

    public override void OnClickCanceled()
    {
        RefreshSprite(false);
    }

    public override void OnClickResumed()
    {
        RefreshSprite(true);
    }
}
