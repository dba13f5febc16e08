/*
 * Puts this object's TextMesh renderer on the Default sorting layer at m_sortingOrder, once at
 * Start.
 */
using UnityEngine;

public class TextMeshSorter : MonoBehaviour {
	public int m_sortingOrder = 200;
	
	// Use this for initialization
	void Start () {
		gameObject.GetComponent<TextMesh>().GetComponent<Renderer>().sortingLayerName = "Default";
		gameObject.GetComponent<TextMesh>().GetComponent<Renderer>().sortingOrder = m_sortingOrder;	
	}
}
