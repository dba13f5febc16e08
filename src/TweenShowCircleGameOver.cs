/*
 * Pops a circle in after show_delay, growing from m_startScale to show_size in show_speed and then
 * settling at normal_size, and then pulses it forever. Awake sets the tiny scale and starts the
 * delayed pop-in. OnDisable kills both tweens by their instance-specific ids, and any later
 * re-enable resumes only the pulse.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class TweenShowCircleGameOver : MonoBehaviour
{
    public float pulse_speed = 0.6f;
    public float pulse_strength = 2f;
    public float show_speed = 0.5f;
    public float show_size = 1.4f;
    public float normal_size = 1f;
    public float show_delay = 2f;
    public bool pulse = true;
    public float m_startScale = 0.01f;

    /// <summary>
    /// Skips the OnEnable that follows Awake, since the pop-in sequence already ends by starting
    /// the pulse; any later enable pulses straight away.
    /// </summary>
    private bool m_ignoreEnable = true;

    private void pulsing()
    {
        if (pulse)
        {
            transform.DOScale(new Vector3(pulse_strength, pulse_strength, pulse_strength), pulse_speed).SetLoops(-1, LoopType.Yoyo).SetId("Circle12" + GetInstanceID());
        }
    }

    private void show_circle()
    {
        Sequence sequence = DOTween.Sequence().OnComplete(pulsing);
        sequence.Append(transform.DOScale(Vector3.one * show_size, show_speed).SetEase(Ease.OutCubic));
        sequence.Append(transform.DOScale(Vector3.one * normal_size, show_speed * 1.2f).SetEase(Ease.InOutCubic));
        sequence.SetId("CircleV" + GetInstanceID());
    }

    private void OnEnable()
    {      
        if (m_ignoreEnable)
        {
            m_ignoreEnable = false;
            return;
        }
        pulsing();
    }

    private void OnDisable()
    {
        DOTween.Kill("Circle12" + GetInstanceID());
        DOTween.Kill("CircleV" + GetInstanceID());
    }

    private void Awake()
    {
        transform.localScale = Vector3.one * m_startScale;
        StartCoroutine(PlayAnimFromBegin(show_delay));
       
    }

    private IEnumerator PlayAnimFromBegin(float delay)
    {
        yield return new WaitForSeconds(delay);
        show_circle();
    }
}
