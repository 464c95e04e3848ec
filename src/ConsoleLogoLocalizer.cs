/*
 * Sets the Image's sprite when the scene starts. It uses the default logo unless a region's
 * country code matches the account's country, ignoring case.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleLogoLocalizer : MonoBehaviour {
	[System.Serializable]
	public class Region
	{
		public string countryCode;
		public Sprite logo;
	}
	public Region[] region;
	public Sprite defaultLogo;

	Image consoleLogo;

	// Use this for initialization
	void Start () {
		consoleLogo = GetComponent<Image>();
		
        string currentCountry = AccountManager.Instance.Country;
		consoleLogo.sprite = defaultLogo;
		// Every region is checked without breaking, so when several codes match, the last one in
		// the array wins.
		for(int i = 0; i < region.Length; i ++)
		{
			if(currentCountry.ToLower().Equals(region[i].countryCode.ToLower()))
				consoleLogo.sprite = region[i].logo;
		}
	}
}
