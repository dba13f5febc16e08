using DG.Tweening;
using UnityEngine;

public class TweenSocialButtonShake : MonoBehaviour
{
    public float start_delay;
    public float motion_speed;
    public float m_angle;

    private void TweenAnimationOnce()
    {
        Sequence sequence = TweenSettingsExtensions.OnComplete<Sequence>(DOTween.Sequence(), new TweenCallback(TweenAnimationLoop));
        TweenSettingsExtensions.PrependInterval(sequence, start_delay);
    }

    private void TweenAnimationLoop()
    {
        Sequence sequence = TweenSettingsExtensions.SetId<Sequence>(TweenSettingsExtensions.SetLoops<Sequence>(DOTween.Sequence(), -1), this);
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOLocalRotate(base.transform, new Vector3(0f, 0f, m_angle), motion_speed, RotateMode.Fast), Ease.Linear));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOLocalRotate(base.transform, new Vector3(0f, 0f, -m_angle), motion_speed * 1.5f, RotateMode.FastBeyond360), Ease.Linear));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOLocalRotate(base.transform, new Vector3(0f, 0f, m_angle), motion_speed, RotateMode.Fast), Ease.Linear));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOLocalRotate(base.transform, new Vector3(0f, 0f, -m_angle), motion_speed, RotateMode.Fast), Ease.Linear));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOLocalRotate(base.transform, new Vector3(0f, 0f, m_angle), motion_speed, RotateMode.Fast), Ease.Linear));
        TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOLocalRotate(base.transform, new Vector3(0f, 0f, 0f), motion_speed / 2f, RotateMode.Fast), Ease.Linear));
        TweenSettingsExtensions.PrependInterval(sequence, 3f);
    }

    public void OnEnable()
    {
        base.Invoke("TweenAnimationLoop", start_delay);
    }

    public void OnDisable()
    {
        base.CancelInvoke("TweenAnimationLoop");
        DOTween.Kill(this);
    }
}
