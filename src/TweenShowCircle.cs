/*
 * Animates a circle's scale with DOTween: after a delay it pops in from a tiny scale, settles at
 * normal_size and then pulses. On request it instead swells briefly, shrinks to targetOverScale
 * and can deactivate itself. Each tween is tagged with a string id built from a prefix plus the
 * instance id, so KillEffects stops only this object's tweens before another animation starts. The
 * ITweenEvent methods choose between two paths: the pop-in (PlayAnimFromBeginCor, then
 * show_circle, then pulsing) and the hide (hide_circle, then OverScaleAchieved).
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class TweenShowCircle : TweenBase, ITweenEvent
{
    public float pulse_speed = 0.6f;
    public float pulse_strength = 2f;
    public float show_speed = 0.5f;
    public float show_size = 1.4f;
    public float normal_size = 1f;
    public float show_delay = 2f;
    public bool pulse = true;
    public float m_startScale = 0.01f;
    public float targetOverScale = 1f;
    public bool deactivate = true;

    private void pulsing()
    {
        if (pulse)
        {
            // A loop count of -1 makes this yoyo run forever, swinging between the current scale
            // and pulse_strength every pulse_speed seconds; only killing its id stops it.
            transform.DOScale(new Vector3(pulse_strength, pulse_strength, pulse_strength), pulse_speed).SetLoops(-1, LoopType.Yoyo).SetId("Circle1" + GetInstanceID());
        }
    }

    private void show_circle()
    {
        // The overshoot is half the show/normal gap above the current scale, capped at show_size.
        // With defaults and a 0.01 start scale that is min(1.4, 0.01 + 0.2) = 0.21, followed by a
        // 0.8 s ease to 1.
        float overScale = Mathf.Min(show_size, transform.localScale.x + (show_size - normal_size) / 2f);
        Sequence sequence = DOTween.Sequence().OnComplete(pulsing);
        sequence.Append(transform.DOScale(new Vector3(overScale, overScale, overScale), show_speed).SetEase(Ease.OutCubic));
        sequence.Append(transform.DOScale(new Vector3(normal_size, normal_size, normal_size), show_speed * 1.6f).SetEase(Ease.InOutCubic));
        sequence.SetId("Circle" + GetInstanceID());
    }

    private void hide_circle(bool isStart)
    {
        Sequence sequence = DOTween.Sequence().OnComplete(OverScaleAchieved);
        // From scale 1 with defaults this gives min(1 + 0.28, 1.4) = 1.28, reached in 0.375 s
        // before the 0.64 s shrink to targetOverScale.
        float overScale = Mathf.Min(transform.localScale.x + (show_size - normal_size) * 0.7f, show_size);
        if (!isStart)
        {
            sequence.Append(transform.DOScale(new Vector3(overScale, overScale, overScale), show_speed * 0.75f).SetEase(Ease.OutCubic));
        }
        sequence.Append(transform.DOScale(new Vector3(targetOverScale, targetOverScale, targetOverScale), show_speed * 1.6f * 0.8f).SetEase(Ease.InOutCubic));
        sequence.SetId("HideCircle" + GetInstanceID());
    }

    private void Start()
    {
        PlayAnimFromBegin(show_delay);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        KillEffects();
    }

    private void PlayAnimFromBegin(float delay)
    {
        StartCoroutine(PlayAnimFromBeginCor(delay));
    }

    private IEnumerator PlayAnimFromBeginCor(float delay)
    {
        Renderer r = GetComponentInChildren<Renderer>();
        // Both branches leave the renderer off while the tiny scale waits out the delay, so
        // nothing shows until the pop-in starts.
        if (r.enabled)
        {
            r.enabled = false;
            transform.localScale = Vector3.one * m_startScale;
            yield return new WaitForSeconds(delay);
            r.enabled = true;
        }
        else
        {
            transform.localScale = Vector3.one * m_startScale;
            yield return new WaitForSeconds(delay);
            r.enabled = true;
        }
        show_circle();
    }

    private void KillEffects()
    {
        DOTween.Kill("Circle" + GetInstanceID());
        DOTween.Kill("Circle1" + GetInstanceID());
        DOTween.Kill("OverScale" + GetInstanceID());
        DOTween.Kill("HideCircle" + GetInstanceID());
    }

    private void OverScaleAchieved()
    {
        if (deactivate)
        {
            KillEffects();
            gameObject.SetActive(false);
        }
    }

    public void OnStart()
    {
        KillEffects();
        hide_circle(true);
    }

    public void OnResume()
    {
        KillEffects();
        hide_circle(false);
    }

    public void OnPause()
    {
        // Reactivation comes first because OverScaleAchieved may have deactivated the object, and
        // Unity cannot start a coroutine on an inactive object.
        gameObject.SetActive(true);
        KillEffects();
        PlayAnimFromBegin(0f);
    }

    public void OnRestart()
    {
        gameObject.SetActive(true);
        KillEffects();
        transform.localScale = Vector3.one * 0.01f;
        PlayAnimFromBegin(show_delay);
    }
}
