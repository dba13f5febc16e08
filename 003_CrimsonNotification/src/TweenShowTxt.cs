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
                TweenSettingsExtensions.SetId<Tweener>(TweenSettingsExtensions.SetLoops<Tweener>(ShortcutExtensions.DOLocalMoveX(base.transform, move_x, floating_speed, false), -1, LoopType.Yoyo), "__V71" + base.GetInstanceID());
                TweenSettingsExtensions.SetId<Tweener>(TweenSettingsExtensions.SetLoops<Tweener>(ShortcutExtensions.DOLocalMoveY(base.transform, move_y, floating_speed * 1.1f, false), -1, LoopType.Yoyo), "__V72" + base.GetInstanceID());
            }else
            {
                TweenSettingsExtensions.SetId<Tweener>(TweenSettingsExtensions.SetLoops<Tweener>(ShortcutExtensions.DOMoveX(base.transform, move_x, floating_speed, false), -1, LoopType.Yoyo), "__V71" + base.GetInstanceID());
                TweenSettingsExtensions.SetId<Tweener>(TweenSettingsExtensions.SetLoops<Tweener>(ShortcutExtensions.DOMoveY(base.transform, move_y, floating_speed * 1.1f, false), -1, LoopType.Yoyo), "__V72" + base.GetInstanceID());
            }            
        }
    }

    public void Show_txt()
    {
        Sequence sequence = TweenSettingsExtensions.OnComplete<Sequence>(DOTween.Sequence(), new TweenCallback(floating));
        Vector3 pos = new Vector3(final_x, final_y, 0f);

        if(m_parentLocalSpace)
        {
            TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOLocalMove(base.transform, pos, show_speed, false), Ease.OutExpo));
        }else
        {
            TweenSettingsExtensions.Append(sequence, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOMove(base.transform, pos, show_speed, false), Ease.OutExpo));
        }
       
        TweenSettingsExtensions.PrependInterval(sequence, show_delay);
        TweenSettingsExtensions.SetId<Sequence>(sequence, "__V73" + base.GetInstanceID());
    }

    public override void Awake()
    {
		base.Awake ();
		startLocalPosition = base.transform.localPosition;
    }

    public override void OnEnable()
    {
		base.OnEnable ();
		base.Invoke("Show_txt", 0.1f);
		base.transform.localPosition = startLocalPosition;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        DOTween.Kill("__V71" + base.GetInstanceID());
        DOTween.Kill("__V72" + base.GetInstanceID());
        DOTween.Kill("__V73" + base.GetInstanceID());
    }
}
