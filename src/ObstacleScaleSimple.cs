/*
 * Pulses this object's scale between two values along a curve after a delay on each enable,
 * copying the scale to a collider transform only on some frames.
 */
using UnityEngine;

public class ObstacleScaleSimple : MonoBehaviour 
{
	public Transform m_colliderTransform;
	public int counter;
	
    public float m_delay;
    private float m_delayCounter;
    private bool m_firstRunSync = true;
	
	public float m_speed = 1.0f;
	public float m_sourceScale = 1;
	public float m_destScale = 1;
	public int m_scaleFrameSkip = 4;
	public AnimationCurve m_scaleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	
	private float m_t = 0;
	
	
	void OnEnable()
	{
		m_firstRunSync = true;
        m_t = 0;
        m_delayCounter = m_delay + 0.1f;
	}
	
	//We need this to have a variable speed between 2 points
	void LateUpdate () 
	{
        // The first LateUpdate after enabling is skipped.
        if (m_firstRunSync)
        {
            m_firstRunSync = false;
            return;
        }

		// The frame counter keeps running during the delay and is not reset on enable.
		counter++;
        if (m_delayCounter >= 0.0f)
        {
            m_delayCounter -= Time.deltaTime;
            return;
        }

		//If the game ended, we stop the scaling
		if (GameManager.Instance.GameState == E_GameState.About || 
			GameManager.Instance.GameState == E_GameState.HasLost || 
			GameManager.Instance.GameState == E_GameState.Resurrect)
		{
			return;
		}
		
		m_t += Time.deltaTime * m_speed;

		float eval = m_scaleCurve.Evaluate(Mathf.PingPong(m_t,1));

		float result = Mathf.Lerp(m_sourceScale, m_destScale, eval);
		
		transform.localScale = Vector3.one * result;
		
		// With m_scaleFrameSkip 4 the collider is rescaled when the counter reaches 4, 8, 12 and
		// so on, so it can trail the visible scale by up to three frames.
		if (counter % m_scaleFrameSkip == 0)
        {
			m_colliderTransform.localScale = Vector3.one * result;
        }
	}
}
