/*
 * Gives every MeshRenderer under this object a timed fill-in effect, then hands each one back its
 * own shader. Start records each renderer's original shader in dictMeshes and swaps in a fade-clip
 * shader with _Fill at 20. It then starts ComboCor, which waits half a second and animates _Fill
 * down to 0. ResetShadersAndClean restores the recorded shaders and removes this component, either
 * when the animation ends or earlier on game over. Because of that cleanup, the effect runs at
 * most once per component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SegmentStartup : MonoBehaviour {
	private Shader m_shader;
	private Shader m_shaderTexture;
	/// <summary>
	/// Keyed by renderer; each MeshData keeps the shader to restore later.
	/// </summary>
	private Dictionary<MeshRenderer, MeshData> dictMeshes = new Dictionary<MeshRenderer, MeshData>();
	private Quaternion m_rotationToAdd = Quaternion.Euler(0f, 250f, 334f);

	void OnEnable()
	{
		GameManager.OnGameOver += OnGameOver;
	}

	void OnDisable()
	{
		GameManager.OnGameOver -= OnGameOver;
	}

	void OnGameOver()
	{
		// Stopping by name works only because Start launched ComboCor through the string overload
		// of StartCoroutine.
		StopCoroutine ("ComboCor");
		foreach (KeyValuePair<MeshRenderer, MeshData> pair in dictMeshes) {
			// Setting _Fill to 0 shows the finished state at once before the shaders are restored.
			pair.Key.GetComponent<Renderer>().material.SetFloat("_Fill", 0f);
		}
		ResetShadersAndClean(GetComponentsInChildren<MonoBehaviour>());
	}

	void Start ()
	{
		Dictionary<Rigidbody2D, float> movingData = new Dictionary<Rigidbody2D, float>();
		m_shader = Shader.Find ("Custom/SolidFadeClip");
		m_shaderTexture = Shader.Find("Custom/TextureFadeClip");
		Shader textureAlpha = Shader.Find("Custom/Texture Alpha");
		Shader texture = Shader.Find("Custom/Texture");
		GetComponentsInChildren<MeshRenderer>().ToList().ForEach(
			(v) => 
		{
			if(v.GetComponent<Rigidbody2D>() == null)
			{
				// Renderers without a Rigidbody2D store a start rotation offset by
				// m_rotationToAdd, while physics-driven ones keep their current rotation.
				dictMeshes.Add(v, new MeshData(v.material.shader, v.transform.localRotation * m_rotationToAdd, v.transform.localRotation));
			}
			else
			{
				dictMeshes.Add(v, new MeshData(v.material.shader, v.transform.localRotation, v.transform.localRotation));
				// Also records the body's local z position in movingData, which is handed to
				// ComboCor.
				movingData.Add(v.GetComponent<Rigidbody2D>(), v.transform.localPosition.z);
			}
			// Texture shaders get the texture fade variant; every other shader gets the solid one.
			if(v.material.shader == textureAlpha || v.material.shader == texture)
			{
				v.material.shader = m_shaderTexture;
			}
			else
			{
				v.material.shader = m_shader;
			}
			v.material.SetFloat("_Fill", 20f);
		});
		StartCoroutine("ComboCor", movingData);
	}
	
	IEnumerator ComboCor(Dictionary<Rigidbody2D, float> movingData)
	{
		float t = 0f;
		yield return new WaitForSeconds(0.5f);
		MonoBehaviour[] behaviours = GetComponentsInChildren<MonoBehaviour>();
		// t grows by deltaTime/2.5, so the loop lasts about 2.5 seconds; at t = 0.5, _Fill is 5.
		while (t <= 1) {
			t += Time.deltaTime / 2.5f;
			foreach (KeyValuePair<MeshRenderer, MeshData> pair in dictMeshes) {
				pair.Key.GetComponent<Renderer>().material.SetFloat("_Fill", Mathf.Lerp(10f, 0f, t * 1f));
			}
			yield return 0;
		}
		yield return 0;
		ResetShadersAndClean(behaviours);
	}

	void ResetShadersAndClean(MonoBehaviour[] behaviours)
	{
		foreach (KeyValuePair<MeshRenderer, MeshData> pair in dictMeshes) {
			pair.Key.material.shader = pair.Value.m_shader;
		}
		// Only this component is destroyed, so its OnDisable runs and unsubscribes from
		// OnGameOver.
		Destroy(this);
	}

	private class MeshData
	{
		public Shader m_shader;
		public Quaternion m_startLocalRotation;
		public Quaternion m_endLocalRotation;

		public MeshData(Shader shader, Quaternion startLocalRotation, Quaternion endLocalRotation)
		{
			m_shader = shader;
			m_startLocalRotation = startLocalRotation;
			m_endLocalRotation = endLocalRotation;
		}
	}
}
