using System.IO;
using System.Linq;
using System.Threading;
using InControl;
using Phoenix.Machine.Genesis;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Scene flow, the emulator screen, the pause menu and the graphics settings.
public class GameSceneTests : EngineTest
{
	PlayGameScene scene;
	PhoenixManager phoenix;

	// Engine frames with real time between them, so the emulator thread steps.
	static void Run(int frames) { for (int i = 0; i < frames; i++) { EngineHost.Frame(); Thread.Sleep(5); } }

	int Ram(int address, bool isWord) { return ((Genesis)Field(phoenix, "genesis")).getValueAt(address, isWord, false); }

	// The Game scene as the editor holds it: PlayGameScene and SceneOpener on the canvas, the screen,
	// pause button, FPS area, feedback web view, touch controls with their start button, the emulator.
	void BuildScenes()
	{
		GameObject core = Scenes.BuildGameCore();
		DialogSaveLoad saveLoad = SaveLoadPrefab();
		DialogPause pause = Scenes.Dialog<DialogPause>();
		DialogSettings settings = Scenes.Dialog<DialogSettings>();
		Dialog2Buttons twoButtons = Scenes.Dialog<Dialog2Buttons>();
		MenuScene(core);
		EngineHost.RegisterScene("Game", () =>
		{
			GameObject canvas = Scenes.BuildContext(core);
			PlayGameScene s = canvas.AddComponent<PlayGameScene>();
			s.sceneOpener = canvas.AddComponent<SceneOpener>();
			PhoenixManager p = Child(canvas, "PhoenixManager").AddComponent<PhoenixManager>();
			p.mainTexture = Child(canvas, "GameScreen").AddComponent<RawImage>();
			s.fpsDebugArea = Child(canvas, "FPSArea");
			p.txtFPS = Child(s.fpsDebugArea, "FPS").AddComponent<Text>();
			s.phoenixManager = p;
			s.btnPauseImage = Child(canvas, "BtnPause").AddComponent<Image>();
			Webview(s.webviewFeedback = Child(canvas, "WebviewFeedback"));
			s.uiCamera = Child(canvas, "UICamera").AddComponent<Camera>();
			GameObject touch = Child(canvas, "TouchManager");
			touch.AddComponent<TouchManager>();
			Child(touch, "TouchButtonStart");
			s.prefabDialogPause = pause;
			s.prefabDialogSaveLoad = saveLoad;
			s.prefabDialogSettings = settings;
			s.prefabDialog2Buttons = twoButtons;
		});
	}

	// GameCore's start loads the shipped config again (other tests leave theirs).
	void LoadGame()
	{
		GameConfigs.configLoaded = false;
		GameConfigs.actionModeList.Clear();
		BuildScenes();
		SceneManager.LoadScene("Game");
		Run(5);
		scene = Find<PlayGameScene>();
		phoenix = scene.phoenixManager;
	}

	// Scene flow: the logo plays its movie, then opens its scene ("Loading"), which loads "Game".
	[Fact]
	public void LogoThenLoadingOpensTheGame()
	{
		BuildScenes();
		EngineHost.RegisterScene("Loading", () => new GameObject("Loading").AddComponent<LoadingScene>());
		EngineHost.RegisterScene("Logo", () =>
		{
			GameObject logo = new GameObject("Logo");
			logo.AddComponent<SceneOpener>();
			logo.AddComponent<Logo>().sceneName = "Loading";
		});
		SceneManager.LoadScene("Logo");
		EngineHost.Frame();
		Assert.Single(Handheld.Movies);
		Assert.Equal("Loading", SceneManager.GetActiveScene().name);
		Run(3);
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.NotNull(Find<PhoenixManager>());
	}

	// Emulator screen: the emulator steps while Playing and focused; pause and resume switch the
	// sound context; its thread ends with the object.
	[Fact]
	public void EmulatorStepsOnlyWhilePlayingAndFocused()
	{
		LoadGame();
		bool Steps() { Run(2); int a = Ram(0, false); Until(() => Ram(0, false) > a); return Ram(0, false) > a; }
		bool Halted() { Run(4); int a = Ram(0, false); Run(10); return Ram(0, false) == a; }
		Assert.True(Steps());
		EngineHost.SendFocus(false);
		Assert.True(Halted());
		EngineHost.SendFocus(true);
		Assert.True(Steps());
		phoenix.PauseGame();
		Assert.False(PhoenixManager.soundHandler.Active);
		Assert.True(Halted());
		phoenix.ResumeGame();
		Assert.True(PhoenixManager.soundHandler.Active);
		Assert.True(Steps());
		Thread thread = (Thread)Field(phoenix, "phoenixThread");
		Object.Destroy(phoenix.gameObject);
		Run(1);
		Assert.True(thread.Join(1000));
	}

	// Emulator screen: the stored pixel boost (on when unset) filters the first frames; P toggles it.
	[Theory]
	[InlineData(null, FilterMode.Point, FilterMode.Bilinear)]
	[InlineData(0, FilterMode.Bilinear, FilterMode.Point)]
	public void PixelBoostFollowsTheSettingAndTheKey(int? stored, FilterMode first, FilterMode toggled)
	{
		if (stored.HasValue) PlayerPrefs.SetInt("key_pixel_boost", stored.Value);
		LoadGame();
		Assert.Equal(first, phoenix.mainTexture.texture.filterMode);
		EngineHost.PressKey(KeyCode.P);
		EngineHost.Frame();
		Assert.Equal(toggled, phoenix.mainTexture.texture.filterMode);
		Assert.Equal(toggled == FilterMode.Point, phoenix.isUsingPixelBoost);
	}

	// Emulator screen: OpenGL ES up to 3.0 caps the frame rate at 30, anything else at 60.
	[Theory]
	[InlineData("OpenGL ES 3.0 V@145.0", 30)]
	[InlineData("OpenGL ES 3.2", 60)]
	public void FpsCapFollowsTheGpu(string gpu, int cap)
	{
		SystemInfo.graphicsDeviceVersion = gpu;
		LoadGame();
		Assert.Equal(cap, Application.targetFrameRate);
		scene.SetFPSIndicatorStatus(true);
		Until(() => phoenix.txtFPS.text != "");
		Assert.Contains("CAP: " + cap, phoenix.txtFPS.text);
	}

	// Emulator screen: a state saved to a file is loaded back into the running emulator (view x
	// moved by Right).
	[Fact]
	public void SaveStateAndLoadItBack()
	{
		LoadGame();
		void Right()
		{
			int x = Ram(4, true);
			EngineHost.PressKey(KeyCode.RightArrow);
			Until(() => Ram(4, true) > x);
			EngineHost.ReleaseKey(KeyCode.RightArrow);
			Run(6);
		}
		Right();
		int saved = Ram(4, true);
		bool? ok = null;
		phoenix.SaveGame("state.sav", r => ok = r);
		Assert.True(ok);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "state.sav")));
		Right();
		Assert.True(Ram(4, true) > saved && saved > 0);
		phoenix.LoadGame("state.sav");
		Until(() => Ram(4, true) == saved);
		Assert.Equal(saved, Ram(4, true));
	}

	DialogPause[] Pauses() { return Object.FindObjectsOfType<DialogPause>(); }

	DialogPause Pause() { EngineHost.SendPause(true); Run(1); return Pauses().Single(); }

	// Pause menu: the back key or an app pause opens one pause dialog, pausing emulator and input;
	// resume gives the touch controls back 0.1 s later; the back key on the dialog resumes as well.
	[Fact]
	public void BackKeyOrAppPauseOpensOnePauseDialog()
	{
		LoadGame();
		GameInputController input = Find<GameInputController>();
		EngineHost.PressKey(KeyCode.Escape);
		Run(1);
		EngineHost.SendPause(true);
		EngineHost.SendPause(false);
		Run(1);
		DialogPause pause = Pauses().Single();
		Assert.True(phoenix.IsPauseGame());
		Assert.False(input.isEnableUpdate);
		Assert.False(PhoenixManager.soundHandler.Active);
		Assert.False(scene.btnPauseImage.gameObject.activeSelf);

		TouchManager.ControlsEnabled = false;
		pause.OnResumeClicked();
		Run(1);
		Assert.Empty(Pauses());
		Assert.False(phoenix.IsPauseGame());
		Assert.True(input.isEnableUpdate);
		Assert.False(TouchManager.ControlsEnabled);
		EngineHost.RunFor(0.1f);
		Assert.True(TouchManager.ControlsEnabled);

		Pause();
		EngineHost.ReleaseKey(KeyCode.Escape);
		EngineHost.PressKey(KeyCode.Escape);
		Run(1);
		Assert.Empty(Pauses());
		Assert.True(scene.btnPauseImage.enabled);
		Assert.Equal(PhoenixManager.ConsoleState.Playing, phoenix.State);
	}

	// The save dialog's slot 0 as an offline paid player saves it: the offline-save prompt, then
	// the emulator state goes to the slot file.
	static void SaveSlot0()
	{
		EngineHost.Reachability = NetworkReachability.NotReachable;
		PlayerPrefs.SetInt("key_user_role", 1);
		Find<DialogSaveLoad>().gameObject.GetComponentsInChildren<ButtonSaveSlot>()[0].Button.onClick.Invoke();
		Find<Dialog2Buttons>().OnButtonYesClicked();
	}

	// Pause menu: main menu asks to save then exit (the save dialog, then the menu) or to quit at
	// once; the next game reads input again.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MainMenuAsksSaveThenExitOrQuit(bool save)
	{
		LoadGame();
		Pause().OnMainClicked();
		Dialog2Buttons ask = Find<Dialog2Buttons>();
		Assert.Equal("Save Game", ask.txtButtonNamePositive.text);
		Assert.Equal("Quit", ask.txtButtonNameNegative.text);
		if (save) { ask.OnButtonYesClicked(); SaveSlot0(); }
		else ask.OnButtonNoClicked();
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Assert.Equal(save, GameSave.Instance.IsExist(0));
		SceneManager.LoadScene("Game");
		Run(3);
		EngineHost.PressKey(KeyCode.A);
		Run(1);
		Assert.Equal(1, Find<GameInputController>().PlayerKeys[0][0]);
	}

	// Pause menu: Save opens the save dialog and reports the result; rate-us when due offers
	// feedback, which retries offline and then opens the contact page in the web view.
	[Fact]
	public void SaveReportsThenRateUsFeedbackOpensWebView()
	{
		LoadGame();
		Pause().OnSaveClicked();
		Assert.Equal("Save Game", Find<DialogSaveLoad>().mTitle.text);
		SaveSlot0();
		Run(1);
		Assert.True(GameSave.Instance.IsExist(0));
		Assert.Null(Find<DialogSaveLoad>());
		DialogConfirmation done = Find<DialogConfirmation>();
		Assert.Equal("Game saved.", done.txtTitle.text);

		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		PlayerPrefs.SetInt("key_rate_us_count_CloudSave", 2);
		done.OnButtonClicked();
		Dialog2Buttons rate = Find<Dialog2Buttons>();
		Assert.Equal("Rate Us", rate.txtTitle.text);
		EngineHost.Reachability = NetworkReachability.NotReachable;
		rate.OnButtonNoClicked();
		Run(1);
		Dialog2Buttons retry = Find<Dialog2Buttons>();
		Assert.Equal("No Internet", retry.txtTitle.text);
		Assert.False(scene.webviewFeedback.activeSelf);
		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		retry.OnButtonYesClicked();
		WebviewManager web = Find<WebviewManager>();
		Assert.True(scene.webviewFeedback.activeSelf);
		Assert.Equal(web.LinkContact, web.CurrentUrl);
		Assert.True(scene.webViewIconLoading.activeSelf);
		Run(2);
		Assert.False(scene.webViewIconLoading.activeSelf);
		EngineHost.PressKey(KeyCode.Escape);
		Run(1);
		Assert.False(scene.webviewFeedback.activeSelf);
	}

	// Pause menu: options open the settings; invite (from the settings) and share reach Facebook.
	[Fact]
	public void OptionsOpenSettingsShareAndInviteReachFacebook()
	{
		LoadGame();
		DialogPause pause = Pause();
		pause.OnOptionsClicked();
		DialogSettings settings = Find<DialogSettings>();
		Assert.Equal("Options", settings.txtTitle.text);
		settings.OnFBInviteClicked();
		Run(3);
		Assert.Single(Facebook.Unity.FB.Invites);
		pause.OnShareClicked();
		Run(10);
		Assert.Same(phoenix.videoHandler, Find<FacebookManager>().VideoHandler);
		Assert.Single(Facebook.Unity.FB.SharedLinks);
	}

	static void WriteState(string path, byte mode)
	{
		byte[] b = new byte[8 + 0x10000];
		b[8 + GameConfigs.gameModeAddress] = mode;
		new byte[] { 0x00, 0x12, 0x34, 0x56 }.CopyTo(b, 8 + GameConfigs.hiScoreAddress);
		File.WriteAllBytes(path, b);
	}

	// Emulator screen and pause menu: a pending save path is loaded at start; its RAM gives the BCD
	// high score and hides the start button while the game mode is an action mode; another mode
	// shows it again.
	[Fact]
	public void PendingSaveLoadsHighScoreAndStartButton()
	{
		LoadGame();
		string path = Path.Combine(Application.persistentDataPath, "pending.sav");
		WriteState(path, 2);
		GameSave.Instance.CurFilePath = path;
		SceneManager.LoadScene("Game");
		scene = Find<PlayGameScene>();
		GameObject start = TouchManager.Instance.transform.Find("TouchButtonStart").gameObject;
		Until(() => !start.activeSelf);
		Assert.Null(GameSave.Instance.CurFilePath);
		Assert.Equal(123456, scene.GetGenesisHighScore());
		Assert.False(start.activeSelf);
		GameConfigs.isDecimal = false;
		int raw = scene.GetGenesisHighScore();
		GameConfigs.isDecimal = true;
		Assert.Equal(0x123456, raw);
		WriteState(path, 1);
		scene.phoenixManager.LoadGame(path);
		Until(() => start.activeSelf);
		Assert.True(start.activeSelf);
	}

	// Graphics settings: FPS cap cycles 3-1-2, pixel boost switches the running emulator's filter,
	// show FPS toggles the indicator.
	[Fact]
	public void GraphicsSettingsApplyToTheGame()
	{
		LoadGame();
		Pause().OnOptionsClicked();
		Find<DialogSettings>().OnOpenDialogClicked(Scenes.Dialog<DialogGraphicsSettings>());
		DialogGraphicsSettings graphics = Find<DialogGraphicsSettings>();
		string Cap() { graphics.OnButtonFPSCapPressed(); return graphics.mTxtGraphic.text; }
		Assert.Equal(new[] { "FPS CAP: 1", "FPS CAP: 2", "FPS CAP: 3" }, new[] { Cap(), Cap(), Cap() });
		graphics.OnButtonPixelBoostPressed();
		Assert.Equal(FilterMode.Bilinear, phoenix.mainTexture.texture.filterMode);
		Assert.Equal("Pixel Boost: Off", graphics.mTxtPixelBoost.text);
		graphics.OnButtonPixelBoostPressed();
		Assert.Equal(FilterMode.Point, phoenix.mainTexture.texture.filterMode);
		Assert.False(scene.fpsDebugArea.activeSelf);
		graphics.OnButtonShowFPSPressed();
		Assert.True(scene.fpsDebugArea.activeSelf);
		Assert.Equal("SHOW FPS: ON", graphics.mTxtFPS.text);
		graphics.OnButtonShowFPSPressed();
		Assert.False(scene.fpsDebugArea.activeSelf);
	}
}
