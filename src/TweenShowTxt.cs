/*
 * Slides an object into (final_x, final_y, 0) each time it is enabled and then lets it drift, in
 * world space or, with m_parentLocalSpace, in local space. Awake records the local position, and
 * OnEnable resets to it and schedules Show_txt after 0.1 s. Show_txt's sequence runs floating when
 * the slide ends.
 */
using DG.Tweening;
using UnityEngine;

public class TweenShowTxt : TweenBase
{
    public float final_x;
    public float final_y;
    public float move_x = 0.1f;
    public float move_y = 0.07f;
    public float floating_speed = 2f;
    public float show_speed = 1f;
    public float show_delay;
    public bool is_floating = true;

    public bool m_parentLocalSpace = false;
	private Vector3 startLocalPosition;

    private void floating()
    {
        if (is_floating)
        {
            if(m_parentLocalSpace)
            {
                // move_x and move_y are absolute targets, not offsets. The Y loop runs 1.1 times
                // slower than the X loop, so the two yoyos drift out of phase.
                transform.DOLocalMoveX(move_x, floating_speed, false).SetLoops(-1, LoopType.Yoyo).SetId("FloatingX" + GetInstanceID());
                transform.DOLocalMoveY(move_y, floating_speed * 1.1f, false).SetLoops(-1, LoopType.Yoyo).SetId("FloatingY" + GetInstanceID());
            }else
            {
                transform.DOMoveX(move_x, floating_speed, false).SetLoops(-1, LoopType.Yoyo).SetId("FloatingX" + GetInstanceID());
                transform.DOMoveY(move_y, floating_speed * 1.1f, false).SetLoops(-1, LoopType.Yoyo).SetId("FloatingY" + GetInstanceID());
            }            
        }
    }

    public void Show_txt()
    {
        Sequence sequence = DOTween.Sequence().OnComplete(floating);
        Vector3 pos = new Vector3(final_x, final_y, 0f);

        if(m_parentLocalSpace)
        {
            sequence.Append(transform.DOLocalMove(pos, show_speed, false).SetEase(Ease.OutExpo));
        }else
        {
            sequence.Append(transform.DOMove(pos, show_speed, false).SetEase(Ease.OutExpo));
        }
       
        // The delay is prepended, so show_delay counts from when Show_txt runs, on top of the 0.1
        // s Invoke wait.
        sequence.PrependInterval(show_delay);
        sequence.SetId("ShowTxt" + GetInstanceID());
    }

    public override void Awake()
    {
		base.Awake ();
		startLocalPosition = transform.localPosition;
    }

    public override void OnEnable()
    {
		base.OnEnable ();
		Invoke("Show_txt", 0.1f);
		transform.localPosition = startLocalPosition;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        DOTween.Kill("FloatingX" + GetInstanceID());
        DOTween.Kill("FloatingY" + GetInstanceID());
        DOTween.Kill("ShowTxt" + GetInstanceID());
    }
}
