/*
 * On each enable, sweeps the material's _MaxY from its _MinY value back up to its former _MaxY,
 * eased by m_animCurve over m_animDuration seconds, then turns _ShowLine on and disables itself.
 */
using UnityEngine;

public class InitialPinkShelterAnim : MonoBehaviour {

	public float m_animDuration = 1;
	public AnimationCurve m_animCurve = new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));

	private float m_t;
	private float minY;
	private float maxY;

	void OnEnable () {
		m_t = 0f;
		minY = GetComponent<Renderer>().material.GetFloat("_MinY");
		maxY = GetComponent<Renderer>().material.GetFloat("_MaxY");

		GetComponent<Renderer>().material.SetFloat("_MaxY", minY);
		GetComponent<Renderer>().material.SetFloat("_ShowLine", 0f);

	}

	void Update ()
	{
		if(m_t <= 1f)
		{
			// With a duration of 0.5 s at 60 fps, m_t grows by about 0.033 per frame, so the sweep
			// takes about 30 frames.
			m_t += (Time.deltaTime / m_animDuration);
			GetComponent<Renderer>().material.SetFloat("_MaxY", Mathf.Lerp(minY, maxY, m_animCurve.Evaluate(m_t)));
		}
		else
		{
			enabled = false;
			GetComponent<Renderer>().material.SetFloat("_ShowLine", 1f);
		}
	}
}
