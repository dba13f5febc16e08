using UnityEngine;

public class ObstaclePositionSet : MonoBehaviour 
{
    private Vector2 m_startDiff;

    public virtual void Awake()
    {
        // The offset from the parent is recorded once, at Awake, and restored 0.1 s after each
        // enable, so the body lands wherever the parent now is.
        m_startDiff = GetComponent<Rigidbody2D>().position - new Vector2(GetComponent<Rigidbody2D>().transform.parent.position.x, GetComponent<Rigidbody2D>().transform.parent.position.y);
    }

    public virtual void OnEnable()
    {
        //We need this, else, we might override what TileMap does when the gameRestart is called outside Play state
        Invoke("UpdateRigidBodyPosition", 0.1f);    
    }

    void UpdateRigidBodyPosition()
    {
        GetComponent<Rigidbody2D>().position = m_startDiff + new Vector2(GetComponent<Rigidbody2D>().transform.parent.position.x, GetComponent<Rigidbody2D>().transform.parent.position.y);
    }
}
