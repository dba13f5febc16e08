/*
 * Tags a GameObject with the language its content belongs to.
 */
using UnityEngine;

public class Language : MonoBehaviour
{
	[SerializeField] LanguageManager.Language language;
	public LanguageManager.Language LanguageProp
	{
		get{ return language;}
	}
	
	void Awake ()
	{
		
	}
	

}
