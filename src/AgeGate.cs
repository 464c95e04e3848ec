/*
 * Shows a birth-date form until an age of at least 4 has been entered once, then hands control to
 * the main menu. Start skips the gate whenever the stored flag is set. Otherwise the enter button
 * parses the three fields, validates the date and computes the age. On success it stores the date
 * and the flag, plays the close animation and hides the gate shortly after.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AgeGate : MonoBehaviour
{

	public GameObject mainMenu;

	const string key_age_avaliable = "key_age_avaliable";
	const string key_age_day = "key_age_day";
	const string key_age_month = "key_age_month";
	const string key_age_year = "key_age_year";

	public InputField lbDay;
	public InputField lbMonth;
	public InputField lbYear;

	public Animator mainAgeGateAnimator;

	/// <summary>
	/// Stored in PlayerPrefs as 1 or 0; any positive stored value reads as true, and an unset key
	/// reads as false.
	/// </summary>
	public static bool IsAgeAvaliable {
		get {
			return PlayerPrefs.GetInt (key_age_avaliable, 0) > 0;
		}
		set {
			PlayerPrefs.SetInt (key_age_avaliable, value ? 1 : 0);
		}
	}

	// Use this for initialization
	void Start ()
	{
		if (IsAgeAvaliable) {
			gameObject.SetActive (false);
			mainMenu.SetActive (true);
		}
	}

	/// <summary>
	/// Called by name through Invoke, so renaming it would stop the delayed hide.
	/// </summary>
	private void SetActiveFalse ()
	{
		gameObject.SetActive (false);
	}

	public void OnBtnAgeEnterClicked()
	{
		bool checkAge = false;
		int day = 0;
		int month = 0;
		int year = 0;
		if(int.TryParse(lbDay.text,out day)) {
			
			if(int.TryParse(lbMonth.text,out month)) {

				if(int.TryParse(lbYear.text,out year)) {
					
					if(IsValidDate(year, month, day)) {
						
						DateTime birthday = new DateTime (year, month, day);
						// Whole days are divided by 365 with integer division, ignoring leap days:
						// 1460 days gives 4 and 1459 days gives 3.
						int age = (int)(DateTime.Now - birthday).TotalDays / 365;

						if(age >= 4)
						{
							checkAge = true;
						}
					}
				}
			}
			
		}
		
		if(checkAge)
		{
			PlayerPrefs.SetInt (key_age_day, day);
			PlayerPrefs.SetInt (key_age_month, month);
			PlayerPrefs.SetInt (key_age_year, year);
			
			IsAgeAvaliable = true;
			mainMenu.SetActive (true);
			mainAgeGateAnimator.Play("Close");
			
			// Gives the Close animation 0.3 seconds before the object is deactivated.
			Invoke ("SetActiveFalse", 0.3f);
		}
		else
		{
			// Reached on any parse failure, an invalid date or an age under 4; all three fields
			// are emptied.
			PhoenixDebug.Log("clear", "");
			lbDay.text = string.Empty;
			lbMonth.text = string.Empty;
			lbYear.text = string.Empty;
		}
	}

	public bool IsValidDate(int year, int month, int day)
	{
		// The range checks run first because DateTime.DaysInMonth throws for a year outside
		// DateTime's range or a month outside 1 to 12.
		if(year >= DateTime.MinValue.Year && year <= DateTime.MaxValue.Year)
		{
			if(month >= 1 && month <= 12)
			{
				return day > 0 && day <= DateTime.DaysInMonth(year, month);
			}
		}
		
		return false;
	}
}
