using UnityEngine;

/// <summary>
/// In Awake, after the base class updates the language, swaps in a texture or sprite from the
/// language folder. For English it skips the swap and keeps the built-in asset.
/// </summary>
public class LocalizedTexture : LangDetector 
{
	public string m_name;
	public E_LocalizedContentType m_type;
	
	public override void Awake () 
	{
		base.Awake();
		if (IsDefaultLanguage())
			return;

		if (m_type == E_LocalizedContentType.Texture)
		{
			// Changing sharedMaterial changes every renderer that uses this material.
			GetComponent<Renderer>().sharedMaterial.mainTexture = this.LoadLocalizedAsset<Texture>(m_name);
		}
		else if (m_type == E_LocalizedContentType.Sprite)
		{
			GetComponent<SpriteRenderer>().sprite = this.LoadLocalizedAsset<Sprite>(m_name);
		}
	}
}
