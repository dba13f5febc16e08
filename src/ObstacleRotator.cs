using UnityEngine;

public class ObstacleRotator : MonoBehaviour {
	
	public float m_speed = 1.0f;
	public E_Direction m_direction;
	
	private float m_modifier;

    private Rigidbody2D m_rigid2d;
	
	void Start()
	{
		// Neither Left nor Right gives a random sign, so the spin direction is -1 or 1 for each
		// instance.
		if (m_direction == E_Direction.Left)
			m_modifier = -1;
		else if (m_direction == E_Direction.Right)
			m_modifier = 1;
		else
			m_modifier = Mathf.Sign(Random.value-0.5f);
	}

    private Vector2 m_startDiff;

    /// <summary>
    /// Falls back to a Rigidbody2D in the children. The stored offset is measured from that body's
    /// own parent.
    /// </summary>
    void Awake()
    {
        m_rigid2d = transform.GetComponent<Rigidbody2D>();
        if (m_rigid2d == null)
            m_rigid2d = transform.GetComponentInChildren<Rigidbody2D>().GetComponent<Rigidbody2D>();
        
        m_startDiff = m_rigid2d.position - new Vector2(m_rigid2d.transform.parent.position.x, m_rigid2d.transform.parent.position.y);
    }

    void OnEnable()
    {
        //We need this, else, we might override what TileMap does when the gameRestart is called outside Play state
        Invoke("UpdateRigidBodyPosition", 0.1f);
    }

    void UpdateRigidBodyPosition()
    {
        m_rigid2d.position = m_startDiff + new Vector2(m_rigid2d.transform.parent.position.x, m_rigid2d.transform.parent.position.y);
    }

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
		
		// Rotation is in degrees, so m_speed 90 gives a quarter turn per second.
		m_rigid2d.rotation += m_speed * m_modifier * Time.deltaTime;
	}
}
