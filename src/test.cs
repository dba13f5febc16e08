using UnityEngine;

public class test : MonoBehaviour {

    public test()
    {

    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        Debug.Log(GetComponent<Renderer>().bounds.max);
	}
}
