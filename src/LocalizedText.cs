/*
 * Sets the attached Text to the localized string for keyValue on Awake; LocalizeText can be called
 * again later and does nothing for an empty key or a missing Text.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;

public class LocalizedText : MonoBehaviour 
{
	public string keyValue;
	Text text;


	// Use this for initialization
	public void Awake () 
	{
		LocalizeText(keyValue);
	}

	public void LocalizeText(string keyValue)
	{
		if (string.IsNullOrEmpty (keyValue))
			return;

		if (text == null)
		{
			text = gameObject.GetComponent<Text> ();

			if (text == null)
				return;
		}

		text.text = MyLocalizationManager.LoadKey(keyValue);
	}
}
