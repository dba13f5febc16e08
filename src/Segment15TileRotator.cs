/*
 * Spins this object around its local z axis at m_speed degrees per second, in the direction chosen
 * by m_direction.
 */
using UnityEngine;
using System;

public class Segment15TileRotator : MonoBehaviour {

    public E_Direction m_direction;
    private float m_modifier;

    public float m_speed = 1f;

    void Start()
    {
        if (m_direction == E_Direction.Left)
        {
            m_modifier = -1;
        }
        else if (m_direction == E_Direction.Right)
        {
            m_modifier = 1;
        }
        else
        {
			// Any other direction picks -1 or +1 at random, once at start.
			m_modifier = Mathf.Sign(UnityEngine.Random.value - 0.5f);
        }
    }

    void FixedUpdate()
    {
		transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + Vector3.forward * m_speed * m_modifier * Time.deltaTime);
    }
}
