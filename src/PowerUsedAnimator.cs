/*
 * Animates a power-up icon and its progress bar. ShowAnimation spins the icon in from a world
 * position to its local origin, then starts an endless floating drift. KillAnimationAndHide
 * shrinks it and parks it at local x 151. Tween ids include the instance id, so KillAnimation
 * stops only this object's tweens. ActivePowerUp records the shown power-up and sprite, and
 * SetProgress drives the bar's shader cutoff.
 */
using DG.Tweening;
using UnityEngine;

public class PowerUsedAnimator : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer icon;
    [SerializeField]
    private SpriteRenderer progressBar;
    private bool isPowerUpActived;
    private PowerUpButtons button;
    private PowerUpManager.PowerUp powerUp;

    void Awake()
    {
        button = GetComponentInChildren<PowerUpButtons>();
    }

    void Start()
    {
        transform.localPosition = Vector3.right * 151;
        Hide();
    }

    public void ShowAnimation(Vector3 globalPosition)
    {
        KillAnimation();
        transform.position = globalPosition;
        // Restores the scale that KillAnimationAndHide shrank to zero.
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        transform.DOLocalRotate(Vector3.forward * -360, 1f, RotateMode.LocalAxisAdd).SetEase(Ease.OutExpo).SetId("__VAnimUsed2" + GetInstanceID().ToString());
        // The floating drift starts only after the icon arrives at the origin.
        transform.DOLocalMove(Vector3.zero, 1f).SetEase(Ease.OutExpo).SetId("__VAnimUsed3" + GetInstanceID().ToString()).OnComplete(Floating);
    }

    public void KillAnimationAndHide()
    {
        KillAnimation();
        // isPowerUpActived is cleared at once, even though the shrink takes 0.5 s before Hide
        // runs.
        transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutExpo).SetId("__VAnimUsed1" + GetInstanceID().ToString()).OnComplete(Hide);
        isPowerUpActived = false;
    }

    public PowerUpManager.PowerUp GetPowerUp()
    {
        return powerUp;
    }

    public void ActivePowerUp(PowerUpManager.PowerUp powerUp, Sprite sprite)
    {
        isPowerUpActived = true;
        icon.sprite = sprite;
        this.powerUp = powerUp;
    }

    public bool IsPowerUpActived()
    {
        return isPowerUpActived;
    }

    public void SetProgress(float progress)
    {
        // For example, progress 0.25 sets _Cutoff to 0.75.
        progressBar.material.SetFloat("_Cutoff", 1f - progress);
    }

    void Floating()
    {
        // Endless yoyo loops with random durations, so the x and y motions drift out of step.
        transform.DOLocalMoveX(0.2f * -1f, Random.Range(2f, 3f)).SetLoops(-1, LoopType.Yoyo).SetId("__VAnimUsed4" + GetInstanceID().ToString());
        transform.DOLocalMoveY(0.2f * 1f, Random.Range(1f, 1.5f)).SetLoops(-1, LoopType.Yoyo).SetId("__VAnimUsed5" + GetInstanceID().ToString());
    }
    void KillAnimation()
    {
        DG.Tweening.DOTween.Kill("__VAnimUsed1" + GetInstanceID().ToString());
        DG.Tweening.DOTween.Kill("__VAnimUsed2" + GetInstanceID().ToString());
        DG.Tweening.DOTween.Kill("__VAnimUsed3" + GetInstanceID().ToString());
        DG.Tweening.DOTween.Kill("__VAnimUsed4" + GetInstanceID().ToString());
        DG.Tweening.DOTween.Kill("__VAnimUsed5" + GetInstanceID().ToString());
    }

    void Hide()
    {
        transform.localPosition = Vector3.right * 151;
        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
}
