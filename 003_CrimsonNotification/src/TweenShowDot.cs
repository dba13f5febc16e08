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
            TweenSettingsExtensions.SetId<Tweener>(TweenSettingsExtensions.SetLoops<Tweener>(ShortcutExtensions.DOScale(base.transform, new Vector3(pulse_strength, pulse_strength, pulse_strength), pulse_speed), -1, LoopType.Yoyo), "Circle1" + base.GetInstanceID());
        }
    }

    private void show_circle(float delay)
    {
        Sequence sequence = TweenSettingsExtensions.OnComplete<Sequence>(DOTween.Sequence(), new TweenCallback(pulsing));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOScale(base.transform, new Vector3(show_size, show_size, show_size), show_speed), Ease.OutCubic));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOScale(base.transform, new Vector3(normal_size, normal_size, normal_size), show_speed * 1.6f), Ease.InOutCubic));
        TweenSettingsExtensions.Insert(sequence, 0f, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOColor(base.GetComponent<Renderer>().material, new Color(0.568f, 0.16f, 0.95f, 1f), show_speed * 2.6f), Ease.InOutCubic));
        TweenSettingsExtensions.PrependInterval(sequence, delay);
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
        TweenSettingsExtensions.Insert(sequence, 0f, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOColor(base.GetComponent<Renderer>().material, new Color(1f, 0.207f, 0.32f, 1f), show_speed * 2.6f), Ease.InOutCubic));
        TweenSettingsExtensions.SetId<Sequence>(sequence, "HideCircle" + base.GetInstanceID());
    }

    private void Start()
    {
        base.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        show_circle(show_delay);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        KillEffects();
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
        show_circle(0f);
    }

    public void OnRestart()
    {
        base.gameObject.SetActive(true);
        KillEffects();
        base.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        show_circle(show_delay);
    }
}
