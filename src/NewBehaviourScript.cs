/*
 * Reads the attached mesh's vertex positions and UV coordinates into local arrays when started.
 */
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
        Vector3[] vC = GetComponent<MeshFilter>().mesh.vertices;
        Vector2[] uv_C = GetComponent<MeshFilter>().mesh.uv;
    }

}
