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
            TweenSettingsExtensions.SetId<Tweener>(TweenSettingsExtensions.SetLoops<Tweener>(ShortcutExtensions.DOScale(base.transform, new Vector3(pulse_strength, pulse_strength, pulse_strength), pulse_speed), -1, LoopType.Yoyo), "Circle1" + base.GetInstanceID());
        }
    }

    private void show_circle()
    {
        float num = Mathf.Min(show_size, base.transform.localScale.x + (show_size - normal_size) / 2f);
        Sequence sequence = TweenSettingsExtensions.OnComplete<Sequence>(DOTween.Sequence(), new TweenCallback(pulsing));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOScale(base.transform, new Vector3(num, num, num), show_speed), Ease.OutCubic));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOScale(base.transform, new Vector3(normal_size, normal_size, normal_size), show_speed * 1.6f), Ease.InOutCubic));
        TweenSettingsExtensions.SetId<Sequence>(sequence, "Circle" + base.GetInstanceID());
    }

    private void hide_circle(bool isStart)
    {
        Sequence sequence = TweenSettingsExtensions.OnComplete<Sequence>(DOTween.Sequence(), new TweenCallback(OverScaleAchieved));
        float num = Mathf.Min(base.transform.localScale.x + (show_size - normal_size) * 0.7f, show_size);
        if (!isStart)
        {
            TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOScale(base.transform, new Vector3(num, num, num), show_speed * 0.75f), Ease.OutCubic));
        }
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOScale(base.transform, new Vector3(targetOverScale, targetOverScale, targetOverScale), show_speed * 1.6f * 0.8f), Ease.InOutCubic));
        TweenSettingsExtensions.SetId<Sequence>(sequence, "HideCircle" + base.GetInstanceID());
    }

    private void Start()
    {
        this.PlayAnimFromBegin(this.show_delay);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        KillEffects();
    }

    private void PlayAnimFromBegin(float delay)
    {
        base.StartCoroutine(this.PlayAnimFromBeginCor(delay));
    }

    private IEnumerator PlayAnimFromBeginCor(float delay)
    {
        Renderer r = base.GetComponentInChildren<Renderer>();
        if (r.enabled)
        {
            r.enabled = false;
            base.transform.localScale = Vector3.one * this.m_startScale;
            yield return new WaitForSeconds(delay);
            r.enabled = true;
        }
        else
        {
            base.transform.localScale = Vector3.one * this.m_startScale;
            yield return new WaitForSeconds(delay);
            r.enabled = true;
        }
        show_circle();
    }

    private void KillEffects()
    {
        DOTween.Kill("Circle" + base.GetInstanceID());
        DOTween.Kill("Circle1" + base.GetInstanceID());
        DOTween.Kill("OverScale" + base.GetInstanceID());
        DOTween.Kill("HideCircle" + base.GetInstanceID());
    }

    private void OverScaleAchieved()
    {
        if (deactivate)
        {
            KillEffects();
            base.gameObject.SetActive(false);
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
        base.gameObject.SetActive(true);
        KillEffects();
        this.PlayAnimFromBegin(0f);
    }

    public void OnRestart()
    {
        base.gameObject.SetActive(true);
        KillEffects();
        base.transform.localScale = Vector3.one * 0.01f;
        this.PlayAnimFromBegin(this.show_delay);
    }
}
