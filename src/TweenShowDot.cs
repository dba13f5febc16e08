/*
 * Scales and recolours a dot with DOTween: after show_delay it grows from 0.01 to show_size,
 * settles at normal_size and then pulses, while its material fades toward one fixed colour.
 * hide_circle swells the dot, shrinks it to targetOverScale and fades it toward another colour,
 * and can then deactivate the object. Tweens carry prefix-plus-instance-id ids, so KillEffects
 * stops only this dot's animations before the ITweenEvent methods start a new one.
 */
using DG.Tweening;
using UnityEngine;

public class TweenShowDot : TweenBase, ITweenEvent
{
    public float pulse_speed = 0.6f;
    public float pulse_strength = 2f;
    public float show_speed = 0.5f;
    public float show_size = 1.4f;
    public float normal_size = 1f;
    public float show_delay = 2f;
    public bool pulse = true;
    public float targetOverScale = 1f;
    public bool deactivate = true;

    private void pulsing()
    {
        if (pulse)
        {
            transform.DOScale(new Vector3(pulse_strength, pulse_strength, pulse_strength), pulse_speed).SetLoops(-1, LoopType.Yoyo).SetId("Circle1" + GetInstanceID());
        }
    }

    private void show_circle(float delay)
    {
        Sequence sequence = DOTween.Sequence().OnComplete(pulsing);
        sequence.Append(transform.DOScale(new Vector3(show_size, show_size, show_size), show_speed).SetEase(Ease.OutCubic));
        sequence.Append(transform.DOScale(new Vector3(normal_size, normal_size, normal_size), show_speed * 1.6f).SetEase(Ease.InOutCubic));
        // The fade is inserted at 0, but the later PrependInterval shifts it along with everything
        // else, so it starts after the delay. With show_speed 0.5 its 1.3 s matches the 0.5 + 0.8
        // s of scaling, so both end together.
        sequence.Insert(0f, GetComponent<Renderer>().material.DOColor(new Color(0.568f, 0.16f, 0.95f, 1f), show_speed * 2.6f).SetEase(Ease.InOutCubic));
        sequence.PrependInterval(delay);
        sequence.SetId("Circle" + GetInstanceID());
    }

    private void hide_circle(bool isStart)
    {
        // OnComplete fires only after the longest part ends: with defaults, the 1.3 s colour fade
        // outlasts the 0.375 + 0.64 s scale legs.
        Sequence sequence = DOTween.Sequence().OnComplete(OverScaleAchieved);
        float overScale = Mathf.Min(transform.localScale.x + (show_size - normal_size) * 0.7f, show_size);
        if (!isStart)
        {
            sequence.Append(transform.DOScale(new Vector3(overScale, overScale, overScale), show_speed * 0.75f).SetEase(Ease.OutCubic));
        }
        sequence.Append(transform.DOScale(new Vector3(targetOverScale, targetOverScale, targetOverScale), show_speed * 1.6f * 0.8f).SetEase(Ease.InOutCubic));
        // Renderer.material returns a per-renderer copy, so these fades affect only this dot.
        sequence.Insert(0f, GetComponent<Renderer>().material.DOColor(new Color(1f, 0.207f, 0.32f, 1f), show_speed * 2.6f).SetEase(Ease.InOutCubic));
        sequence.SetId("HideCircle" + GetInstanceID());
    }

    private void Start()
    {
        transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        show_circle(show_delay);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        KillEffects();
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
        gameObject.SetActive(true);
        KillEffects();
        show_circle(0f);
    }

    public void OnRestart()
    {
        gameObject.SetActive(true);
        KillEffects();
        transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        show_circle(show_delay);
    }
}
