/*
 * Shows m_clicked while GUIBase reports a press and m_released otherwise, starting released.
 */
using UnityEngine;

public class SpriteState : GUIBase
{
    public Sprite m_clicked;
    public Sprite m_released;

    private SpriteRenderer m_spriteRenderer;

    /// <summary>
    /// The renderer is cached here so that Start and the click callbacks can use it.
    /// </summary>
    void Awake()
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public virtual void Start()
    {
        RefreshSprites(false);
    }

    public override void OnClickBegan ()
    {
        RefreshSprites(true);
    }
    
    public override void OnClickEnded ()
    {
        RefreshSprites(false);
    }
    
    public override void OnClickCanceled ()
    {
        RefreshSprites(false);
    }

    /// <summary>
    /// A resumed click counts as pressed again, so it shows the clicked sprite.
    /// </summary>
    public override void OnClickResumed ()
    {
        RefreshSprites(true);
    }

    void RefreshSprites(bool clicked)
    {
        m_spriteRenderer.sprite = clicked ? m_clicked : m_released;
    }
}
