using UnityEngine;

public class ObstacleRotatorPingPong : ObstaclePositionSet {
	
	public float m_speed = 1.0f;
	public float m_sourceAngle = 0;
	public float m_destAngle = 0;

	public AnimationCurve m_movementCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1),new Keyframe(0.75f, 1), new Keyframe(1, 0));
	
	/// <summary>
	/// Starting at 0.08 rather than 0 begins the first cycle slightly into the curve.
	/// </summary>
	private float t = 0.08f;
	 
	//We need this to have a variable speed between 2 points
	void FixedUpdate () 
	{
		//If the game ended, we stop the rotator
		if (GameManager.Instance.GameState == E_GameState.About || 
			GameManager.Instance.GameState == E_GameState.HasLost ||
            GameManager.Instance.GameState == E_GameState.Resurrect)
		{
			return;
		}

		t += Time.deltaTime * m_speed;

		// Repeat wraps t into 0 to 1. The default curve goes source to dest, holds, then returns
		// to source, taking 1 / m_speed seconds per cycle.
		float eval = m_movementCurve.Evaluate(Mathf.Repeat(t,1));
		
		float result = Mathf.Lerp(m_sourceAngle, m_destAngle, eval);
		
		GetComponent<Rigidbody2D>().MoveRotation(result);
	}
}
