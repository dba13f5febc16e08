using UnityEngine;

public class TeshShaderCamera : MonoBehaviour {

	public Shader transparentShader;

	// Use this for initialization
	void Start () {
		GetComponent<Camera>().SetReplacementShader (transparentShader, "RenderType");
		GetComponent<Camera>().RenderWithShader (transparentShader, "RenderType");
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
