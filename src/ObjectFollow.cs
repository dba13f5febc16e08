/*
 * Moves this object to its target's world position every frame, leaving rotation and scale alone.
 */
using UnityEngine;

public class ObjectFollow : MonoBehaviour {
		
	public Transform m_target;

	void Update () 
	{
		this.transform.position = m_target.position;
	}
}
