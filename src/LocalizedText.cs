using UnityEngine;

/// <summary>
/// Writes the shared table's text for m_id into its TextMesh, right after the base class loads the
/// table in that same Awake or OnEnable step.
/// </summary>
public class LocalizedText : LangDetector 
{
	public string m_id;

	public override void Awake () 
	{
		base.Awake();
		if (m_updateMode == E_UpdateMode.Awake)
		{
			GetComponent<TextMesh>().text = TextForId(m_id);
		}
	}

	public override void OnEnable () 
	{
		base.OnEnable();
		if (m_updateMode == E_UpdateMode.OnEnable)
		{
			GetComponent<TextMesh>().text = TextForId(m_id);
		}
	}
}
