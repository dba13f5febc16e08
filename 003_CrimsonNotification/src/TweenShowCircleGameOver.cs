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

    private bool m_ignoreEnable = true;

    private void pulsing()
    {
        if (pulse)
        {
            TweenSettingsExtensions.SetId<Tweener>(TweenSettingsExtensions.SetLoops<Tweener>(ShortcutExtensions.DOScale(base.transform, new Vector3(pulse_strength, pulse_strength, pulse_strength), pulse_speed), -1, LoopType.Yoyo), "Circle12" + base.GetInstanceID());
        }
    }

    private void show_circle()
    {
        Sequence sequence = TweenSettingsExtensions.OnComplete<Sequence>(DOTween.Sequence(), new TweenCallback(pulsing));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOScale(base.transform, Vector3.one * show_size, show_speed), Ease.OutCubic));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOScale(base.transform, Vector3.one * normal_size, show_speed * 1.2f), Ease.InOutCubic));
        TweenSettingsExtensions.SetId<Sequence>(sequence, "CircleV" + base.GetInstanceID());
    }

    private void OnEnable()
    {      
        if (m_ignoreEnable)
        {
            m_ignoreEnable = false;
            return;
        }
        this.pulsing();
    }

    private void OnDisable()
    {
        DOTween.Kill("Circle12" + base.GetInstanceID());
        DOTween.Kill("CircleV" + base.GetInstanceID());
    }

    private void Awake()
    {
        base.transform.localScale = Vector3.one * this.m_startScale;
        StartCoroutine(PlayAnimFromBegin(show_delay));
       
    }

    private IEnumerator PlayAnimFromBegin(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.show_circle();
    }
}
