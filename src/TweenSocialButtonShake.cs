/*
 * Rocks an object about its local Z axis forever, starting start_delay seconds after each enable.
 * The loop is tagged with this component so OnDisable can kill it.
 */
using DG.Tweening;
using UnityEngine;

public class TweenSocialButtonShake : MonoBehaviour
{
    public float start_delay;
    public float motion_speed;
    public float m_angle;

    private void TweenAnimationOnce()
    {
        Sequence sequence = DOTween.Sequence().OnComplete(TweenAnimationLoop);
        sequence.PrependInterval(start_delay);
    }

    private void TweenAnimationLoop()
    {
        Sequence sequence = DOTween.Sequence().SetLoops(-1).SetId(this);
        sequence.Append(transform.DOLocalRotate(new Vector3(0f, 0f, m_angle), motion_speed, RotateMode.Fast).SetEase(Ease.Linear));
        sequence.Append(transform.DOLocalRotate(new Vector3(0f, 0f, -m_angle), motion_speed * 1.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear));
        sequence.Append(transform.DOLocalRotate(new Vector3(0f, 0f, m_angle), motion_speed, RotateMode.Fast).SetEase(Ease.Linear));
        sequence.Append(transform.DOLocalRotate(new Vector3(0f, 0f, -m_angle), motion_speed, RotateMode.Fast).SetEase(Ease.Linear));
        sequence.Append(transform.DOLocalRotate(new Vector3(0f, 0f, m_angle), motion_speed, RotateMode.Fast).SetEase(Ease.Linear));
        sequence.Append(transform.DOLocalRotate(new Vector3(0f, 0f, 0f), motion_speed / 2f, RotateMode.Fast).SetEase(Ease.Linear));
        // The 3 s pause is part of the looping sequence, so each cycle waits again; with
        // motion_speed 0.1 one cycle lasts 3 + 0.6 = 3.6 s.
        sequence.PrependInterval(3f);
    }

    public void OnEnable()
    {
        Invoke("TweenAnimationLoop", start_delay);
    }

    public void OnDisable()
    {
        // Cancelling the pending Invoke keeps the loop from starting if the object was disabled
        // during start_delay.
        CancelInvoke("TweenAnimationLoop");
        DOTween.Kill(this);
    }
}
