/*
 * Tests drive the birth-date gate, the age keypad, the notification permission popup, the local
 * comeback reminders and the Firebase topic subscriptions through the host-driven engine stubs.
 * Each test builds its scene through Scene or OpenMenu, which register a "MainMenu" builder with
 * EngineHost, load it and advance one frame. The tests then call the components' handlers directly
 * instead of clicking. They check PlayerPrefs, static flags on the game classes, the recorded
 * AndroidJavaClass calls and FirebaseNotifications.Topics. Menu and Gate are static and hold the
 * objects of the last scene built, so a helper must run before they are read.
 */
using System;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using MyClasses;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The birth-date gate, the age keypad, the notification permission popup, the comeback
// reminders and the push topics.
public class AgeGateAndNotificationTests : EngineTest
{
	/// <summary>
	/// Each Scene or GateScene call overwrites these, so after a second GateScene the asserts see
	/// the new scene's objects.
	/// </summary>
	static GameObject Menu;
	static AgeGate Gate;

	// A "MainMenu" scene: GameCore's context, the inactive menu root, and what add puts beside it.
	static T Scene<T>(Func<GameObject, T> add)
	{
		GameObject core = Scenes.BuildGameCore();
		// made is filled inside the builder, which runs only when "MainMenu" loads; it is returned
		// after the load and one frame. Core is built once, before the builder, and the builder's
		// context uses it.
		T made = default(T);
		EngineHost.RegisterScene("MainMenu", () =>
		{
			Scenes.BuildContext(core);
			// The menu starts inactive, so each test can see whether the gate or the popup
			// switched it on.
			Menu = new GameObject("MainMenu");
			Menu.SetActive(false);
			made = add(Menu);
		});
		SceneManager.LoadScene("MainMenu");
		EngineHost.Frame();
		return made;
	}

	/// <summary>
	/// The gate gets the menu to reveal, an Animator for its close animation and the three date
	/// fields it reads.
	/// </summary>
	static void GateScene()
	{
		Gate = Scene(menu =>
		{
			AgeGate gate = new GameObject("AgeGate").AddComponent<AgeGate>();
			gate.mainMenu = menu;
			gate.mainAgeGateAnimator = gate.gameObject.AddComponent<Animator>();
			gate.lbDay = Child(gate.gameObject, "lbDay").AddComponent<InputField>();
			gate.lbMonth = Child(gate.gameObject, "lbMonth").AddComponent<InputField>();
			gate.lbYear = Child(gate.gameObject, "lbYear").AddComponent<InputField>();
			return gate;
		});
	}

	/// <summary>
	/// This fills all three fields and then presses Enter, the same order the screen would be used
	/// in.
	/// </summary>
	static void Enter(string day, string month, string year)
	{
		Gate.lbDay.text = day;
		Gate.lbMonth.text = month;
		Gate.lbYear.text = year;
		Gate.OnBtnAgeEnterClicked();
	}

	// The birth-date gate.
	[Fact]
	public void BirthDateGatePassesOnceThenIsSkipped()
	{
		GateScene();
		Assert.True(Gate.gameObject.activeSelf);
		Enter("15", "6", "2000");

		// A passing date is stored as three int prefs, key_age_day, key_age_month and
		// key_age_year, here 15, 6 and 2000.
		Assert.Equal(new[] { 15, 6, 2000 }, new[] { "day", "month", "year" }.Select(k => PlayerPrefs.GetInt("key_age_" + k)));
		Assert.True(AgeGate.IsAgeAvaliable);
		Assert.True(Menu.activeSelf);
		// The gate plays "Close" and stays active at 0.25 s but is gone by 0.35 s, so it is
		// switched off after a delay that ends between those times.
		Assert.Equal("Close", Gate.mainAgeGateAnimator.State);
		EngineHost.RunFor(0.25f);
		Assert.True(Gate.gameObject.activeSelf);
		EngineHost.RunFor(0.1f);
		Assert.False(Gate.gameObject.activeSelf);

		// The prefs saved by the first pass make the rebuilt gate start hidden, with the menu
		// already shown.
		GateScene();
		Assert.False(Gate.gameObject.activeSelf);
		Assert.True(Menu.activeSelf);
	}

	[Fact]
	public void BadOrTooRecentBirthDateClearsTheFields()
	{
		GateScene();
		// The rejected cases are a non-number, 29 Feb 2001 (not a leap year), 31 April, year 99999
		// (beyond DateTime's 9999) and a birth date 1459 days back, just short of four years.
		DateTime young = DateTime.Now.AddDays(-1459);
		foreach (string[] d in new[] { new[] { "x", "1", "2000" }, new[] { "29", "2", "2001" }, new[] { "31", "4", "2000" },
			new[] { "1", "1", "99999" }, new[] { young.Day + "", young.Month + "", young.Year + "" } })
		{
			Enter(d[0], d[1], d[2]);
			// Every rejected entry clears all three fields, so their joined text is "".
			Assert.Equal("", Gate.lbDay.text + Gate.lbMonth.text + Gate.lbYear.text);
		}
		Assert.False(AgeGate.IsAgeAvaliable);
		Assert.False(Menu.activeSelf);

		// Four years hold 1461 days with one leap day, so this date is accepted; 1459 and 1461
		// days pin the boundary from both sides.
		DateTime four = DateTime.Now.AddDays(-1461);
		Enter(four.Day + "", four.Month + "", four.Year + "");
		Assert.True(AgeGate.IsAgeAvaliable);
	}

	// GameCore and the main menu, without the splash.
	static void OpenMenu()
	{
		// This builds GameCore and the main menu scene, loads it and runs one frame, so the menu's
		// startup has run.
		MenuScene(Scenes.BuildGameCore());
		SceneManager.LoadScene("MainMenu");
		EngineHost.Frame();
	}

	// The age keypad prefab (with the children AgeGateGG looks up), opened over the main menu.
	static AgeGateGG OpenKeypad()
	{
		OpenMenu();
		GameObject keypad = Scenes.Dialog<AgeGateGG>().gameObject;
		Child(keypad, "AgeGatePanel").AddComponent<Image>();
		Child(keypad, "btnClose").AddComponent<Button>();
		Child(keypad, "maleToggle").AddComponent<Toggle>();
		Child(keypad, "femaleToggle").AddComponent<Toggle>();
		foreach (string b in new[] { "btnx", "btnEnter" })
			Child(keypad, b).AddComponent<Button>().gameObject.AddComponent<Image>();
		// The keypad children must exist before OpenDialog, because the tests drive the dialog
		// that OpenDialog returns.
		AgeGateGG dialog = (AgeGateGG)Find<GameManager>().DIALOG_OPENER.OpenDialog(keypad.GetComponent<AgeGateGG>());
		EngineHost.Frame();
		return dialog;
	}

	/// <summary>
	/// A plain name passed to Transform.Find matches a direct child only.
	/// </summary>
	static T Part<T>(Component dialog, string name) where T : Component
	{
		return dialog.transform.Find(name).GetComponent<T>();
	}

	/// <summary>
	/// Each digit goes through AddText, one call per digit, as a keypad button press would.
	/// </summary>
	static void Type(AgeGateGG dialog, params int[] digits)
	{
		foreach (int d in digits) dialog.AddText(d);
	}

	static bool Greyed(AgeGateGG dialog)
	{
		// A button counts as greyed only when its Image has the grayscale material and the Button
		// is not interactable; the assert also requires btnx and btnEnter to agree.
		bool[] g = new[] { "btnx", "btnEnter" }.Select(b => Part<Image>(dialog, b).material == MyAssetManager.Get2DGrayScale() && !Part<Button>(dialog, b).interactable).ToArray();
		Assert.Equal(g[0], g[1]);
		return g[0];
	}

	// The age keypad.
	[Fact]
	public void AllowedAgeCompletesTheKeypadGate()
	{
		AgeGateGG dialog = OpenKeypad();
		// The digits 1 then 5 make the age 15.
		Type(dialog, 1, 5);
		Part<Toggle>(dialog, "maleToggle").isOn = true;
		dialog.OnButtonMaleClicked();
		dialog.OnButtonOKClicked();
		EngineHost.Frame();

		// After OK and one frame, the dialog compares equal to null because it has been destroyed.
		Assert.True(dialog == null);
		Assert.Equal(15, AgeGatePolicy.UserAge);
		Assert.False(AgeGateGG.FirstTimeLauchGame);
		Assert.True(NofiticationPermission.AllowNotification);
		Assert.True(FirebaseNotifications.PushEnabled);
		// Age 15 is at least the default push age, so notifications are allowed and the single
		// topic is "Equal_Or_Greater_Than_13".
		Assert.Equal(new[] { "Equal_Or_Greater_Than_13" }, FirebaseNotifications.Topics);
	}

	[Fact]
	public void KeypadDigitsDeleteAndGenderRules()
	{
		AgeGateGG dialog = OpenKeypad();
		Assert.True(Greyed(dialog));
		// A leading 0 is ignored, and of 1, 0, 3 only "10" is kept, so the field holds at most two
		// digits. Any digit greys the buttons out no longer.
		Type(dialog, 0);
		Assert.Equal("", dialog.inputField.text);
		Type(dialog, 1, 0, 3);
		Assert.Equal("10", dialog.inputField.text);
		Assert.False(Greyed(dialog));
		// DeleteText removes the last digit, and a delete on an empty field leaves "".
		dialog.DeleteText();
		Assert.Equal("1", dialog.inputField.text);
		dialog.DeleteText();
		dialog.DeleteText();
		Assert.Equal("", dialog.inputField.text);
		Assert.True(Greyed(dialog));

		// Picking one gender clears the other in both orders; the handlers do this themselves,
		// because the stub Toggle has no group.
		Toggle male = Part<Toggle>(dialog, "maleToggle"), female = Part<Toggle>(dialog, "femaleToggle");
		male.isOn = true;
		dialog.OnButtonMaleClicked();
		female.isOn = true;
		dialog.OnButtonFemaleClicked();
		Assert.False(male.isOn);
		male.isOn = true;
		dialog.OnButtonMaleClicked();
		Assert.False(female.isOn);
		Assert.True(male.isOn);
	}

	[Fact]
	public void ConfigRangeRejectsAgesAndPushAgeGatesPermission()
	{
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Configs", "AgeGateConfig.json");
		// The config file is read into the static AgeGatePolicy limits, so the old limits are
		// saved here and restored, and the file deleted, in finally.
		int[] saved = { AgeGatePolicy.REQUIRED_AGE, AgeGatePolicy.MAX_AGE, AgeGatePolicy.PUSHNOTIFICATIONS_AGE, AgeGatePolicy.SOCIALNETWORKS_AGE, AgeGatePolicy.ADS_AGE };
		File.WriteAllText(file, "{\"MinAge\": 5, \"MaxAge\": 60, \"PushNotificationAge\": 16, \"SocialNetworksAge\": 16, \"AdsAge\": 16}");
		try
		{
			AgeGateGG dialog = OpenKeypad();
			// With MinAge 5 and MaxAge 60, ages 4 and 61 are each rejected: the field clears, the
			// buttons grey out and one DialogConfirmation opens, two in all.
			foreach (int[] age in new[] { new[] { 4 }, new[] { 6, 1 } })
			{
				Type(dialog, age);
				dialog.OnButtonOKClicked();
				Assert.Equal("", dialog.inputField.text);
				Assert.True(Greyed(dialog));
			}
			DialogConfirmation[] shown = Object.FindObjectsOfType<DialogConfirmation>();
			Assert.Equal(2, shown.Length);
			// The message is built from the configured range, 5 to 60.
			Assert.Equal("Please enter an age from 5 to 60.", shown[0].txtContent.text);
			Assert.True(AgeGateGG.FirstTimeLauchGame);

			// Age 15 is in range, so the gate completes, but it is below PushNotificationAge 16,
			// so permission stays off and no topic is added.
			Type(dialog, 1, 5);
			dialog.OnButtonOKClicked();
			Assert.False(AgeGateGG.FirstTimeLauchGame);
			Assert.False(NofiticationPermission.AllowNotification);
			Assert.False(FirebaseNotifications.PushEnabled);
			Assert.Empty(FirebaseNotifications.Topics);
		}
		finally
		{
			File.Delete(file);
			AgeGatePolicy.REQUIRED_AGE = saved[0]; AgeGatePolicy.MAX_AGE = saved[1]; AgeGatePolicy.PUSHNOTIFICATIONS_AGE = saved[2];
			AgeGatePolicy.SOCIALNETWORKS_AGE = saved[3]; AgeGatePolicy.ADS_AGE = saved[4];
		}
	}

	// The notification permission popup: the native popup answers by SendMessage to the object and
	// method it was given.
	[Theory]
	[InlineData("1", true)]
	[InlineData("0", false)]
	public void PermissionPopupOnFirstStartOnly(string reply, bool allowed)
	{
		// AppData.txt is written on each start through the plug-in's SaveData. Deleting it later
		// does not bring the popup back, so the first start is remembered some other way.
		string appData = Path.Combine(Application.persistentDataPath, "AppData.txt");
		Func<GameObject, NofiticationPermission> add = menu =>
		{
			NofiticationPermission p = new GameObject("NotificationPermission").AddComponent<NofiticationPermission>();
			p.MainMenu = menu;
			return p;
		};
		NofiticationPermission permission = Scene(add);
		Assert.Equal("{\"AppName\":\"" + Application.productName + "\"}", File.ReadAllText(appData));
		// The popup's arguments give the allow label at index 2, and the object name and method to
		// answer at indexes 4 and 5; "1" allows and "0" denies.
		object[] popup = AndroidJavaClass.Calls.Single(c => c.method == "ShowMessagePopup").args;
		Assert.Equal("Allow", popup[2]);
		Assert.False(Menu.activeSelf);
		GameObject.Find((string)popup[4]).SendMessage((string)popup[5], reply);

		Assert.Equal(allowed, NofiticationPermission.AllowNotification);
		Assert.True(Menu.activeSelf);
		Assert.False(permission.gameObject.activeSelf);

		File.Delete(appData);
		// The calls are cleared so that only the second start's calls are checked.
		AndroidJavaClass.Calls.Clear();
		Scene(add);
		Assert.True(File.Exists(appData));
		Assert.DoesNotContain(AndroidJavaClass.Calls, c => c.method == "ShowMessagePopup");
		Assert.True(Menu.activeSelf);
		Assert.Equal(allowed, NofiticationPermission.AllowNotification);
	}

	// Comeback reminders: GameCore's PushNotificationManager on focus loss and quit.
	[Fact]
	public void LeavingSchedulesSevenRemindersWhenAllowed()
	{
		OpenMenu();
		// A notification sent beforehand shows that leaving replaces it: afterwards Scheduled
		// holds only the seven reminders.
		NotificationManager.SendCustom(new NotificationParams());
		// Focus loss and quit each cancel and reschedule, which the 2 × 16 native calls below
		// count.
		EngineHost.SendFocus(false);
		EngineHost.SendQuit();

		DateTime now = DateTime.Now;
		int[] days = { 0, 2, 3, 7, 14, 30, 45 };
		Assert.Equal(7, NotificationManager.Scheduled.Count);
		for (int i = 0; i < 7; i++)
		{
			NotificationParams n = NotificationManager.Scheduled[i];
			Assert.Equal(Key(Application.productName), n.Title);
			Assert.Equal(Key("_LOCAL_NOTIFICATION_" + (i + 1)), n.Message);
			DateTime at = now + n.Delay;
			// The first reminder is due one hour after leaving, and the others at 17:15 local time
			// on days 2, 3, 7, 14, 30 and 45. For example, if the user leaves at 10:00 on the 1st,
			// reminder 2 is due on the 3rd at 17:15, give or take 5 s.
			DateTime due = i == 0 ? now.AddHours(1) : now.AddDays(days[i]).Date.AddHours(17.25);
			Assert.InRange((at - due).TotalSeconds, -5, 5);
		}
		// Each leaving: one native cancel per NotificationType (15) and one clear.
		Assert.Equal(2 * 16, AndroidJavaClass.Calls.Count(c => c.method.EndsWith("LocalNotifications")));

		// With permission off, a focus loss still clears the seven reminders but adds none.
		NofiticationPermission.AllowNotification = false;
		EngineHost.SendFocus(false);
		Assert.Empty(NotificationManager.Scheduled);
	}

	// Push topics: after the age gate, the menu subscribes the app-version and payer topics 3 s
	// after its start.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MenuSubscribesTopicsOnlyWithPermission(bool allowed)
	{
		// Skipping the first-launch gate lets the menu start its topic subscriptions itself.
		AgeGateGG.FirstTimeLauchGame = false;
		NofiticationPermission.AllowNotification = allowed;
		OpenMenu();
		// Nothing is subscribed at 2.9 s and the topics are there by 3.1 s. Version 1.0.0 comes
		// from the shipped build_version.txt, and Non_Payers from the missing key_user_role.
		EngineHost.RunFor(2.9f);
		Assert.Empty(FirebaseNotifications.Topics);
		EngineHost.RunFor(0.2f);
		Assert.Equal(allowed ? new[] { "App_Version_Android_1.0.0", "Non_Payers" } : new string[0], FirebaseNotifications.Topics.OrderBy(t => t));
	}

	[Fact]
	public void ChangedTopicReplacesTheOldOne()
	{
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Configs", "build_version.txt");
		OpenMenu();
		// Age 12 gives "Under_13".
		FirebaseSubscribeTopic.SubscribeAge(12);
		FirebaseSubscribeTopic.SubscribeAppVersion();
		FirebaseSubscribeTopic.SubscribeUserPays();
		Assert.Equal(new[] { "App_Version_Android_1.0.0", "Non_Payers", "Under_13" }, FirebaseNotifications.Topics.OrderBy(t => t));
		// Each subscribe replaces its old topic: age 13 swaps Under_13 for
		// Equal_Or_Greater_Than_13, key_user_role 1 gives Payers, and the rewritten version file
		// gives 2.0.1. The shipped file is restored in finally.
		FirebaseSubscribeTopic.SubscribeAge(13);
		PlayerPrefs.SetInt("key_user_role", 1);
		FirebaseSubscribeTopic.SubscribeUserPays();
		string shipped = File.ReadAllText(file);
		File.WriteAllText(file, "version=2.0.1\nbuild=7");
		try { FirebaseSubscribeTopic.SubscribeAppVersion(); }
		finally { File.WriteAllText(file, shipped); }
		Assert.Equal(new[] { "App_Version_Android_2.0.1", "Equal_Or_Greater_Than_13", "Payers" }, FirebaseNotifications.Topics.OrderBy(t => t));

		// Without permission these calls change nothing: the three topics, Payers among them,
		// stay.
		NofiticationPermission.AllowNotification = false;
		FirebaseSubscribeTopic.SubscribeAge(5);
		PlayerPrefs.DeleteKey("key_user_role");
		FirebaseSubscribeTopic.SubscribeUserPays();
		Assert.Equal(3, FirebaseNotifications.Topics.Count);
		Assert.Contains("Payers", FirebaseNotifications.Topics);
	}
}
