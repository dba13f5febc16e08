/*
 * Puts this particle system's renderer on the Default sorting layer at order 20, including in edit
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleSortLayer : MonoBehaviour {
	void Start() {
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Default";
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 20;
	}
}
