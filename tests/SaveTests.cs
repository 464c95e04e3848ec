/*
 * Exercises the save system against the emulated engine host: GameSave slot files, AccountManager
 * cloud upload and sync, and the DialogSaveLoad and DialogSaveConflict screens. Each test first
 * loads a scene, either directly with Load or through Start, which builds GameCore and runs the
 * splash before the target scene. EngineHost.RunFrames and RunFor advance the frames that deliver
 * callbacks, server replies and dialogs, so every assertion about their results comes after such a
 * call. EngineHost.Reachability, Sdk.responseDelay and Sdk.tokenLifetime are switched part-way
 * through tests to reach the offline, timeout and expired-token branches.
 */
using System;
using System.IO;
using System.Linq;
using CaldeZa;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Err = AccountManager.ESaveSyncingError;

// Save slots, the save/load dialog, cloud saves and the save conflict dialog.
public class SaveTests : EngineTest
{
	static GameSave Slots { get { return GameSave.Instance; } }
	static AccountManager Acc { get { return AccountManager.Instance; } }
	/// <summary>
	/// Sdk is looked up with FindObjectOfType on every access, so settings such as responseDelay
	/// and tokenLifetime go to whichever PhoenixSDK the loaded GameCore holds.
	/// </summary>
	static PhoenixSDK Sdk { get { return UnityEngine.Object.FindObjectOfType<PhoenixSDK>(); } }

	// A returning adult player: GameCore, the splash (ads set up), then the main menu or the game
	// screen with its scene script.
	static void Start(string scene)
	{
		// Set before any scene loads, so the splash already sees these values when it runs.
		AgeGatePolicy.UserAge = 20;
		AgeGateGG.FirstTimeLauchGame = false;
		GameObject core = Scenes.BuildGameCore();
		Scenes.Register(core);
		MenuScene(core);
		// The Game scene is a builder that runs when the scene loads: a canvas context, a
		// TouchManager and a PlayGameScene whose PhoenixManager and save/load prefab are assigned
		// here.
		EngineHost.RegisterScene("Game", () =>
		{
			GameObject canvas = Scenes.BuildContext(core);
			new GameObject("TouchManager").AddComponent<TouchManager>();
			PlayGameScene play = canvas.AddComponent<PlayGameScene>();
			Wire(play, canvas);
			play.phoenixManager = new GameObject("PhoenixManager").AddComponent<PhoenixManager>();
			Wire(play.phoenixManager, play.phoenixManager.gameObject);
			play.prefabDialogSaveLoad = SaveLoadPrefab();
			Webview(play.webviewFeedback);
		});
		UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
		// Two frames let the splash run before the target scene replaces it, and three more let
		// that scene's start-up finish.
		EngineHost.RunFrames(2);
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		EngineHost.RunFrames(3);
	}

	/// <summary>
	/// TopTitle and Yes act on the Dialog2Buttons that Find returns. Yes runs ten frames because
	/// the yes action can chain further asynchronous steps such as a sign-in or a video.
	/// </summary>
	static string TopTitle() { return Find<Dialog2Buttons>().txtTitle.text; }
	static void Yes() { Find<Dialog2Buttons>().OnButtonYesClicked(); EngineHost.RunFrames(10); }
	/// <summary>
	/// Buttons come back in child order under mGroupSave, so index 0 is the first slot.
	/// </summary>
	static ButtonSaveSlot[] SlotButtons(DialogSaveLoad d) { return d.mGroupSave.gameObject.GetComponentsInChildren<ButtonSaveSlot>(); }
	static void Click(DialogSaveLoad d, int slot) { SlotButtons(d)[slot].Button.onClick.Invoke(); EngineHost.RunFrames(3); }

	static DialogSaveLoad Open(string mode)
	{
		MainMenuScene menu = Find<MainMenuScene>();
		// The mode string passed to the opener ("load", "uploadLocalSave") selects how the dialog
		// behaves.
		return (DialogSaveLoad)Find<GameManager>().DIALOG_OPENER.OpenDialog(menu.prefabSaveLoad, mode);
	}

	// A slot saved through the emulator, its paths, count, times, checksum, copy, move, delete.
	[Fact]
	public void SlotsSaveThroughTheEmulatorAndKeepTheirFiles()
	{
		Load("Game");
		EngineHost.RunFrames(3);
		bool saved = false;
		// Save returns true and its callback reports success, and the test then expects slot 2's
		// file to exist.
		Assert.True(Slots.Save(7, s => saved = s));
		string path = Slots.GetSlotPath(2);
		Assert.True(saved);
		// Slot files live at persistentDataPath/Save/<slot>.sav.
		Assert.Equal(Application.persistentDataPath + "/Save/2.sav", path);
		// Every negative slot maps to one path, the one the offline reconnect save in slot -1
		// uses.
		Assert.Equal(Slots.GetSlotPath(-1), Slots.GetSlotPath(-3));
		Assert.True(Slots.IsExist(2));
		// A written slot is 8 + 65536 = 65544 bytes long.
		Assert.Equal(8 + 65536, new FileInfo(path).Length);
		File.WriteAllBytes(Slots.GetSlotPath(0), "abc"u8.ToArray());
		// The checksum is the lowercase hex MD5 of the file's bytes; the expected value is the MD5
		// digest of the three bytes "abc".
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Slots.GetSlotChecksum(0));
		File.WriteAllBytes(Slots.GetSlotPath(0), new byte[0]);
		// An empty file counts as no save, and its checksum is the empty string.
		Assert.False(Slots.IsExist(0));
		Assert.Equal("", Slots.GetSlotChecksum(0));
		// Only slot 2 counts, because slot 0 is now empty.
		Assert.Equal(1, Slots.CountSave);

		// Both the modify time and the last cloud-save time start out as the file's UTC write time
		// in Unix seconds.
		long fileTime = MyClasses.MyTime.ConvertDateTimeToUnixTime(File.GetLastWriteTimeUtc(path));
		Assert.Equal(fileTime, Slots.GetSlotModifyTime(2));
		Assert.Equal(fileTime, Slots.GetLastCloudSaveTimeOfslot(2));
		int changed = 0;
		Slots.OnSaveUpdateTimeChanged = () => changed++;
		// The date is read day first: "01/02/2020 03:04:05" becomes 1 February 2020 03:04:05 UTC,
		// and OnSaveUpdateTimeChanged fires exactly once.
		Slots.SetSlotModifyTime(2, "01/02/2020 03:04:05");
		Assert.Equal(new DateTimeOffset(2020, 2, 1, 3, 4, 5, TimeSpan.Zero).ToUnixTimeSeconds(), Slots.GetSlotModifyTime(2));
		Assert.Equal(1, changed);
		Slots.OnSaveUpdateTimeChanged = null;

		// Copy keeps the bytes identical, so the checksums match; Move empties the source slot.
		Slots.Copy(2, 0);
		Assert.Equal(Slots.GetSlotChecksum(2), Slots.GetSlotChecksum(0));
		Slots.Move(0, 1);
		Assert.False(Slots.IsExist(0));
		Assert.True(Slots.IsExist(1));
		Slots.Delete(1);
		Slots.Delete(2);
		Assert.Equal(0, Slots.CountSave);
	}

	// Cloud saves: sign-in logs in to the server, a save goes up to the cloud, and a sync brings it
	// back.
	[Fact]
	public void SignInSaveUploadsAndSyncDownloads()
	{
		Load("Game");
		EngineHost.RunFrames(3);
		// SignIn signs in to both the platform and the game server, so the account is
		// authenticated with a valid access token.
		SignIn();
		Assert.True(Acc.IsAuthenticated);
		Assert.True(ServicesManager.Instance.isAccessTokenValid());
		Assert.True(Acc.IsReadyToPromptForCloudSaveTransfer);
		Assert.False(Acc.IsSaveSyncing);

		bool saved = false;
		// SaveGame writes the slot and uploads it. After three frames the cloud list holds one
		// cell whose id is the slot number as a string and whose checksum matches the local file.
		Acc.SaveGame(1, s => saved = s);
		EngineHost.RunFrames(3);
		Assert.True(saved);
		GameCellDTO cell = Assert.Single(Acc.ListCloudSaveInfo);
		Assert.Equal("1", cell.gameCellId);
		Assert.Equal(Slots.GetSlotChecksum(1), cell.checksum);

		string checksum = Slots.GetSlotChecksum(1);
		// The local file is deleted first, so a matching checksum after the sync proves the file
		// came back from the cloud.
		Slots.Delete(1);
		bool synced = false;
		Acc.RegisterSaveSyncingCallback(() => synced = true, e => { });
		Acc.SyncSave();
		// IsSaveSyncing stays true from the SyncSave call until the reply frames have run.
		Assert.True(Acc.IsSaveSyncing);
		EngineHost.RunFrames(5);
		Assert.True(synced);
		Assert.False(Acc.IsSaveSyncing);
		Assert.Equal(checksum, Slots.GetSlotChecksum(1));
		// After a sync, a slot's modify time equals its last cloud-save time.
		Assert.Equal(Slots.GetSlotModifyTime(1), Slots.GetLastCloudSaveTimeOfslot(1));
	}

	// Cloud-save rules: a slow server times out, offline fails, an expired token starts nothing; an
	// offline save waits in slot -1 for the reconnect upload; cloud save off keeps saves local.
	[Fact]
	public void SyncFailuresAndTheOfflineSaveForReconnect()
	{
		Load("Game");
		EngineHost.RunFrames(3);
		SignIn();
		Err error = Err.NONE;
		Action<Err> fail = e => error = e;
		// With the reply delayed past SYNC_TIMEOUT, running SYNC_TIMEOUT + 1 seconds in
		// 0.25-second steps reaches the timeout before the reply arrives.
		Sdk.responseDelay = AccountManager.SYNC_TIMEOUT + 5;
		// The callbacks are registered again before each SyncSave; a null success callback is
		// accepted here.
		Acc.RegisterSaveSyncingCallback(null, fail);
		Acc.SyncSave();
		EngineHost.RunFor(AccountManager.SYNC_TIMEOUT + 1, 0.25f);
		Assert.Equal(Err.TIMEOUT, error);
		Assert.False(Acc.IsSaveSyncing);
		Sdk.responseDelay = 0;

		// Offline, SyncSave fails with NO_CONNECTION within a few frames instead of waiting for
		// the timeout.
		EngineHost.Reachability = NetworkReachability.NotReachable;
		Acc.RegisterSaveSyncingCallback(null, fail);
		Acc.SyncSave();
		EngineHost.RunFrames(3);
		Assert.Equal(Err.NO_CONNECTION, error);

		bool saved = false;
		// Offline, SaveGame still saves slot 0 locally, copies it into slot -1 and sets
		// HasLocalSaveForReconnect, but uploads nothing.
		Acc.SaveGame(0, s => saved = s);
		Assert.True(saved);
		Assert.True(Acc.HasLocalSaveForReconnect);
		Assert.Equal(Slots.GetSlotChecksum(0), Slots.GetSlotChecksum(-1));
		Assert.Empty(Acc.ListCloudSaveInfo);

		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		saved = false;
		// UploadLocalSave copies slot -1 into the target slot 2 and uploads it as cell "2".
		Acc.UploadLocalSave(2, s => saved = s);
		EngineHost.RunFrames(3);
		Assert.True(saved);
		Assert.Equal(Slots.GetSlotChecksum(-1), Slots.GetSlotChecksum(2));
		Assert.Equal("2", Assert.Single(Acc.ListCloudSaveInfo).gameCellId);

		// With cloud save off, slot 1 is written locally and the cloud list keeps its single cell.
		Acc.IsCloudSave = false;
		Acc.SaveGame(1, null);
		EngineHost.RunFrames(3);
		Assert.True(Slots.IsExist(1));
		Assert.Single(Acc.ListCloudSaveInfo);

		// A zero token lifetime makes the next sign-in's token already expired, so SyncSave does
		// not start syncing.
		Sdk.tokenLifetime = 0;
		SignIn(); // signs out
		SignIn();
		Assert.True(Acc.IsAuthenticated);
		Assert.False(ServicesManager.Instance.isAccessTokenValid());
		Acc.SyncSave();
		Assert.False(Acc.IsSaveSyncing);
	}

	// Save: from the pause menu, three new slots; an ad user sees the ad offer, watches the
	// rewarded video, then the slot is saved (and uploaded) and the scene reports the result.
	[Fact]
	public void PauseMenuSaveWatchesTheVideoThenSaves()
	{
		Start("Game");
		SignIn();
		Find<PlayGameScene>().Save();
		DialogSaveLoad d = Find<DialogSaveLoad>();
		Assert.Equal(Key("_SAVE_LOAD_SAVE_TITLE"), d.mTitle.text);
		// No slot files exist yet, so all three buttons show the new-slot marker.
		Assert.All(SlotButtons(d), b => Assert.True(b.mObjNew.activeSelf));
		Click(d, 0);
		Assert.Equal(Key("_DIALOG_TITLE_SEE_ADS_TO_SAVE_LOAD"), TopTitle());
		Yes();
		// One second covers the rewarded video, the save and the upload.
		EngineHost.RunFor(1);
		Assert.True(Slots.IsExist(0));
		Assert.Equal("0", Assert.Single(Acc.ListCloudSaveInfo).gameCellId);
		Assert.Null(Find<DialogSaveLoad>());
		Assert.Equal(Key("_SAVE_COMPLETE"), Find<DialogConfirmation>().txtTitle.text);
	}

	// Save, Done: the video cannot load (the connection dropped), Done shows, and once online
	// again it saves without the video.
	[Fact]
	public void DoneSavesWhenTheVideoCannotLoad()
	{
		Start("Game");
		SignIn();
		Find<PlayGameScene>().Save();
		Click(Find<DialogSaveLoad>(), 2);
		// The connection drops after the slot click but before Yes, so the video cannot load.
		EngineHost.Reachability = NetworkReachability.NotReachable;
		Yes();
		DialogLoadingAd ad = Find<DialogLoadingAd>();
		Assert.False(ad.btnDone.activeSelf);
		// Done appears only after the wait, and nothing is saved before it is pressed.
		EngineHost.RunFor(16);
		Assert.True(ad.btnDone.activeSelf);
		Assert.False(Slots.IsExist(2));
		// The connection is back before Done is pressed, so the save and upload can go through
		// without the video.
		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		ad.OnButtonDoneClicked();
		EngineHost.RunFrames(5);
		Assert.True(Slots.IsExist(2));
		Assert.Null(Find<DialogLoadingAd>());
		Assert.Equal(Key("_SAVE_COMPLETE"), Find<DialogConfirmation>().txtTitle.text);
	}

	// Save gates, in order: offline, not signed in, expired token (silent sign-in), an existing
	// slot asks to overwrite; offline paid users save offline for the reconnect upload, closing a
	// loading dialog left open first.
	[Fact]
	public void SaveGatesInOrder()
	{
		Start("Game");
		Find<PlayGameScene>().Save();
		DialogSaveLoad d = Find<DialogSaveLoad>();
		// The offline check comes first: no sign-in is checked while the device is offline.
		EngineHost.Reachability = NetworkReachability.NotReachable;
		Click(d, 0);
		Assert.Equal(Key("_DIALOG_TITLE_NO_INTERNET"), TopTitle());
		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Pressing Yes while online passes the connection gate and reaches the sign-in gate.
		Yes();
		Assert.Equal(Key("_DIALOG_TITLE_SIGN_IN_REQUIRED"), TopTitle());
		Find<Dialog2Buttons>().OnButtonNoClicked();

		// The sign-in runs with an expired token; the lifetime is restored afterwards so the
		// silent sign-in started by the next click gets a valid token.
		Sdk.tokenLifetime = 0;
		SignIn();
		Sdk.tokenLifetime = 3600;
		Assert.False(ServicesManager.Instance.isAccessTokenValid());
		Click(d, 0);
		EngineHost.RunFrames(10);
		Assert.True(ServicesManager.Instance.isAccessTokenValid());

		// A one-byte file makes slot 0 exist, so the click asks to overwrite; the content shows
		// the slot one-based, 1 for slot 0.
		File.WriteAllBytes(Slots.GetSlotPath(0), new byte[] { 1 });
		Click(d, 0);
		Assert.Equal(Key("_DIALOG_TITLE_SAVE_CONFIRMATION"), TopTitle());
		Assert.Equal(string.Format(Key("_DIALOG_CONTENT_SAVE_CONFIRMATION"), 1), Find<Dialog2Buttons>().txtContent.text);
		Find<Dialog2Buttons>().OnButtonNoClicked();

		// Role 1 offline takes the save-without-internet path instead of the connection gate.
		PlayerPrefs.SetInt("key_user_role", 1);
		EngineHost.Reachability = NetworkReachability.NotReachable;
		Click(d, 0);
		Assert.Equal(Key("_DIALOG_TITLE_SAVE_WITHOUT_INTERNET"), TopTitle());
		// The loading dialog left in mLoadingDialog is destroyed by the time Yes finishes, so the
		// Unity null check on busy is false.
		DialogLoading busy = GameManager.mLoadingDialog = Find<GameManager>().CreateLoadingDialog("", "busy");
		Yes();
		Assert.False(busy);
		Assert.True(Acc.HasLocalSaveForReconnect);
		Assert.Equal(8 + 65536, new FileInfo(Slots.GetSlotPath(-1)).Length);
		Assert.Equal(Key("_SAVE_COMPLETE"), Find<DialogConfirmation>().txtTitle.text);
	}

	// Load: empty slots are disabled; an ad user sees the offer and the interstitial, then the
	// slot's path is set and the Loading scene opens.
	[Fact]
	public void LoadShowsTheInterstitialThenPlaysTheSlot()
	{
		Start("MainMenu");
		SignIn();
		// A one-byte file with a set time makes slot 1 the only loadable slot, labelled as game 2.
		File.WriteAllBytes(Slots.GetSlotPath(1), new byte[] { 1 });
		Slots.SetSlotModifyTime(1, "01/02/2020 03:04:05");
		DialogSaveLoad d = Open("load");
		Assert.Equal(Key("_SAVE_LOAD_LOAD_TITLE"), d.mTitle.text);
		Assert.Equal(string.Format(Key("_SAVE_LOAD_GAME"), 2), SlotButtons(d)[1].mTxtGame.text);
		// The slot date is shown in local time, formatted as dd/MM/yyyy HH:mm:ss.
		Assert.Equal(new DateTime(2020, 2, 1, 3, 4, 5, DateTimeKind.Utc).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss"), SlotButtons(d)[1].mTxtDate.text);
		Assert.Equal(new[] { false, true, false }, SlotButtons(d).Select(b => b.mObjEnable.activeSelf));
		Click(d, 1);
		Assert.Equal(Key("_DIALOG_TITLE_SEE_ADS_TO_SAVE_LOAD"), TopTitle());
		Yes();
		// After the interstitial, the Loading scene is active and CurFilePath points at the chosen
		// slot.
		EngineHost.RunFor(1);
		Assert.Equal("Loading", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(Slots.GetSlotPath(1), Slots.CurFilePath);
		// CurFilePath lives on the GameSave instance, so it is cleared here.
		Slots.CurFilePath = null;
	}

	// Upload, cloud-mode toggle and the syncing dialog (a sync that times out offers a retry).
	[Fact]
	public void UploadLocalSaveToggleCloudAndSyncingDialog()
	{
		Start("MainMenu");
		SignIn();
		// Slot -1 holds the reconnect save and slot 2 already has a file, so only slots 0 and 1
		// show as new.
		File.WriteAllBytes(Slots.GetSlotPath(-1), new byte[] { 7 });
		File.WriteAllBytes(Slots.GetSlotPath(2), new byte[] { 2 });
		Acc.HasLocalSaveForReconnect = true;
		DialogSaveLoad d = Open("uploadLocalSave");
		Assert.Equal(new[] { true, true, false }, SlotButtons(d).Select(b => b.mObjNew.activeSelf));
		// In uploadLocalSave mode the click uploads straight away, with no prompt: slot -1 is
		// copied into slot 0, the flag is cleared and the button is refreshed.
		Click(d, 0);
		Assert.Equal("0", Assert.Single(Acc.ListCloudSaveInfo).gameCellId);
		Assert.Equal(Slots.GetSlotChecksum(-1), Slots.GetSlotChecksum(0));
		Assert.False(Acc.HasLocalSaveForReconnect);
		Assert.False(SlotButtons(d)[0].mObjNew.activeSelf);

		Assert.True(d.mCloudModeOn.enabled);
		d.OnClickCloudMode();
		Assert.False(Acc.IsCloudSave);
		Assert.False(d.mCloudModeOn.enabled);

		// A reply delayed past the timeout first shows the syncing dialog, then replaces it with
		// the timeout retry dialog.
		Sdk.responseDelay = AccountManager.SYNC_TIMEOUT + 5;
		Acc.SyncSave();
		EngineHost.RunFrames(2);
		Assert.Equal(Key("_DIALOG_SAVE_SYNCING"), Find<DialogLoading>().txtTitle.text);
		EngineHost.RunFor(AccountManager.SYNC_TIMEOUT + 1, 0.25f);
		Assert.Null(Find<DialogLoading>());
		Assert.Equal(Key("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT"), TopTitle());
	}

	// Save conflict: two cloud and three device slots; at most three ticks; OK only while one is
	// ticked; close drops the click listeners.
	[Fact]
	public void ConflictDialogAllowsThreeTicks()
	{
		Start("MainMenu");
		SignIn();
		// Device slots 0 to 2 each get a one-byte file, and uploading slots 0 and 1 gives the
		// cloud two cells.
		for (int i = 0; i < 3; i++) File.WriteAllBytes(Slots.GetSlotPath(i), new byte[] { (byte)i });
		Acc.UploadLocalSave(0, s => { });
		Acc.UploadLocalSave(1, s => { });
		EngineHost.RunFrames(3);
		DialogSaveConflict prefab = Scenes.Dialog<DialogSaveConflict>();
		foreach (string g in new[] { "mGroupCloud", "mGroupDevice" })
		{
			GameObject group = new GameObject(g);
			group.transform.SetParent(prefab.transform);
			// The group fields are public, so they are set by reflection using the field names.
			typeof(DialogSaveConflict).GetField(g).SetValue(prefab, group.transform);
		}
		prefab.mPrefabButton = Scenes.Dialog<ButtonSaveSlot>().gameObject;
		GameObject ok = new GameObject("mBtnOK");
		ok.transform.SetParent(prefab.transform);
		ok.AddComponent<Button>();
		ok.AddComponent<Image>();
		prefab.mBtnOK = ok.AddComponent<MyClasses.MyUGUIButton>();
		DialogSaveConflict d = (DialogSaveConflict)Find<GameManager>().DIALOG_OPENER.OpenDialog(prefab);
		ButtonSaveSlot[] cloud = d.mGroupCloud.gameObject.GetComponentsInChildren<ButtonSaveSlot>();
		ButtonSaveSlot[] device = d.mGroupDevice.gameObject.GetComponentsInChildren<ButtonSaveSlot>();
		Button okButton = d.mBtnOK.GetComponent<Button>();
		// The cloud group has three buttons, and only the two with cloud cells are enabled.
		Assert.Equal(new[] { true, true, false }, cloud.Select(b => b.mObjEnable.activeSelf));
		Assert.All(device, b => Assert.True(b.mObjEnable.activeSelf));
		Assert.False(okButton.interactable);

		// The fourth tick is refused because three slots are already ticked.
		foreach (ButtonSaveSlot b in new[] { cloud[0], device[0], device[1], device[2] }) b.Button.onClick.Invoke();
		Assert.Equal(new[] { true, true, true, false }, new[] { cloud[0], device[0], device[1], device[2] }.Select(b => b.IsCheck));
		Assert.True(okButton.interactable);
		// Unticking all three leaves none ticked, so OK is disabled again.
		foreach (ButtonSaveSlot b in new[] { cloud[0], device[0], device[1] }) b.Button.onClick.Invoke();
		Assert.False(okButton.interactable);
		Assert.NotNull(d.mBtnOK.GetComponent<Image>().material);

		// Closing removes the click listeners, so a later click no longer ticks.
		d.OnClickClose();
		cloud[0].Button.onClick.Invoke();
		Assert.False(cloud[0].IsCheck);
	}
}
