/*
 * Moves an obstacle's rigidbody back and forth between two offsets from its parent, easing along a
 * curve, after a delay on each enable. ObstaclePositionSet.OnEnable restores the start offset 0.1
 * seconds after enabling, and the delay here is padded by the same 0.1 so movement begins only
 * after that.
 */
using UnityEngine;

public class ObstacleMove : ObstaclePositionSet {
		
	public float m_speed = 0.5f;
	public Vector2 m_firstBounds = new Vector2();
    public Vector2 m_secondBounds = new Vector2();
	public AnimationCurve m_movementCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	
    public float m_delay;
    private float m_delayCounter;
    private bool m_firstRunSync = true;
	
	private float m_t = 0;
	
	public override void OnEnable()
	{
        m_firstRunSync = true;
		base.OnEnable();
        m_delayCounter = m_delay + 0.1f;
		m_t = 0;
	}

    void OnDisable()
    {
        GetComponent<Rigidbody2D>().velocity = Vector3.zero;
    }

	//We get problems when velocity is x and position is y
	void FixedUpdate () 
	{
        // The first physics step after enabling is skipped.
        if (m_firstRunSync)
        {
            m_firstRunSync = false;
            return;
        }

        if (m_delayCounter >= 0.0f)
        {
            // Time.deltaTime read inside FixedUpdate is the fixed timestep.
            m_delayCounter -= Time.deltaTime;
            return;
        }

		//If the game ended, we stop the mover
		if (GameManager.Instance.GameState == E_GameState.About || 
			GameManager.Instance.GameState == E_GameState.HasLost || 
			GameManager.Instance.GameState == E_GameState.Resurrect)
		{
			GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			return;
		}

		// With m_speed 0.5 the phase rises 0.5 per second, so PingPong takes two seconds from the
		// first bound to the second and two seconds back.
		m_t += Time.deltaTime * m_speed;

		float eval = m_movementCurve.Evaluate(Mathf.PingPong(m_t,1));

        // When both bounds have y equal to 0 the obstacle keeps its own current y and moves only
        // horizontally; otherwise y is measured from the parent.
        float prevY = Mathf.Approximately(m_firstBounds.y, m_secondBounds.y) &&
                      Mathf.Approximately(m_firstBounds.y, 0.0f) ? GetComponent<Rigidbody2D>().position.y : transform.parent.position.y;

		Vector2 firstRef = new Vector2(transform.parent.position.x, prevY) + m_firstBounds;
        Vector2 secondRef = new Vector2(transform.parent.position.x, prevY) + m_secondBounds;

		// E.g. bounds (-2,0) and (2,0) with the parent at x 10 sweep x from 8 to 12.
		Vector2 destPosi = Vector2.Lerp(firstRef, secondRef,eval);

		GetComponent<Rigidbody2D>().MovePosition(destPosi);
	}
}
