/*
 * Pulses the scale of a mesh transform and of a set of group transforms between two values along a
 * curve, pausing while the game is in the About, HasLost or Resurrect state.
 */
using UnityEngine;

public class ObstacleScale : ObstaclePositionSet {
	
	public float m_speed = 1.0f;
	public float m_sourceScale = 1;
	public float m_destScale = 1;
	public AnimationCurve m_scaleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	
	public Transform[] m_groups;
	public Transform m_meshTr;
	
	private float t = 0;
	private int counter = 0;
	
	void LateUpdate () 
	{
		//If the game ended, we stop the scaling
		if (GameManager.Instance.GameState == E_GameState.About || 
			GameManager.Instance.GameState == E_GameState.HasLost || 
			GameManager.Instance.GameState == E_GameState.Resurrect)
		{
			return;
		}
		
		t += Time.deltaTime * m_speed;

		float eval = m_scaleCurve.Evaluate(Mathf.PingPong(t,1));

		Transform child = m_meshTr;
		Vector3 result = (Vector3.one * Mathf.Lerp(m_sourceScale, m_destScale, eval));
		// Only one group is rescaled per frame, in turn: with three groups each is updated every
		// third frame, while the mesh is updated every frame.
		m_groups[counter%m_groups.Length].localScale = result;
		child.localScale = result;
		counter++;
	}
}
