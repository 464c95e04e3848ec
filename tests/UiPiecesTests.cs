using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Localization, dialog basics, audio, small UI effects and the new-version notice.
public class UiPiecesTests : EngineTest
{
	static readonly Sprite[] Colours = { NewSprite(1, 1), NewSprite(1, 1), NewSprite(1, 1) };
	static readonly Type BgColor = typeof(Dialog2Buttons.BackgroundColor);

	static Sprite NewSprite(float w, float h) { return Sprite.Create(null, new Rect(0, 0, w, h), Vector2.zero); }
	static AudioClip Clip(float seconds) { return AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false); }

	// GameCore as its prefab would hold it (prefab edits what these tests need), under the splash.
	static GameObject Splash(Action<GameObject> prefab = null)
	{
		GameObject core = Scenes.BuildGameCore();
		core.GetComponent<GameManager>().Dialog2Buttons.backgroundSprites = Colours;
		prefab?.Invoke(core);
		Scenes.Register(core);
		SceneManager.LoadScene("Splash");
		EngineHost.Frame();
		return core;
	}

	// Localization: a text shows its key's text from Awake; the console logo follows the account's
	// country (any case, last match wins).
	[Fact]
	public void KeysBecomeTextsAndTheLogoFollowsTheCountry()
	{
		PlayerPrefs.SetString("key_country", "Us");
		Sprite us = NewSprite(1, 1), usLast = NewSprite(1, 1);
		GameObject core = Splash();
		Text label = null;
		Image logo = null;
		EngineHost.RegisterScene("Menu", () =>
		{
			Scenes.BuildContext(core);
			label = new GameObject("Label").AddComponent<Text>();
			label.gameObject.AddComponent<LocalizedText>().keyValue = "_DIALOG_BUTTON_OK";
			logo = new GameObject("Logo").AddComponent<Image>();
			ConsoleLogoLocalizer localizer = logo.gameObject.AddComponent<ConsoleLogoLocalizer>();
			localizer.defaultLogo = NewSprite(1, 1);
			localizer.region = new[] { Region("us", us), Region("jp", NewSprite(1, 1)), Region("US", usLast) };
		});
		SceneManager.LoadScene("Menu");
		Assert.Equal("OK", label.text);
		EngineHost.Frame();
		Assert.Same(usLast, logo.sprite);
	}

	static ConsoleLogoLocalizer.Region Region(string code, Sprite logo) { return new ConsoleLogoLocalizer.Region { countryCode = code, logo = logo }; }

	// An empty key leaves the text as it was; a key missing from the file comes back as itself.
	[Fact]
	public void EmptyKeyKeepsTheTextAndAMissingKeyIsItself()
	{
		GameObject label = new GameObject("Label");
		Text text = label.AddComponent<Text>();
		text.text = "kept";
		LocalizedText localized = label.AddComponent<LocalizedText>();
		localized.LocalizeText("");
		Assert.Equal("kept", text.text);
		localized.LocalizeText("_NO_SUCH_KEY");
		Assert.Equal("_NO_SUCH_KEY", text.text);
	}

	// Dialogs: the load data colours the buttons; yes/no close the dialog and hand the data back;
	// close closes every dialog, or only this one; confirm passes confirmData, close passes
	// "closed".
	[Fact]
	public void DialogsColourFromTheDataAndCallBackWithIt()
	{
		Splash();
		GameManager gm = Find<GameManager>();
		BaseGameScene scene = Find<SplashScene>();
		List<string> got = new List<string>();
		string data = "{\"positiveColor\":\"Green\",\"negativeColor\":\"Blue\"}";
		gm.CreateConfirmationDialog("under", "T", "C", got.Add);
		Dialog2Buttons dialog = gm.CreateYesNoDialog(data, "T", "C", "Y", "N", s => got.Add("yes " + s));
		Assert.Same(Colours[1], dialog.bgPositiveButton.sprite);
		Assert.Same(Colours[2], dialog.bgNegativeButton.sprite);
		dialog.OnButtonYesClicked();
		gm.CreateYesNoDialog("n", "T", "C", "Y", "N", null, s => got.Add("no " + s)).OnButtonNoClicked();
		foreach (bool all in new[] { false, true })
		{
			dialog = gm.CreateYesNoDialog(all ? "all" : "one", "T", "C", "Y", "N", null);
			dialog.forceCloseAllDialogsWhenClose = all;
			dialog.closeAction = s => got.Add("close " + s);
			dialog.OnCloseAllDialog();
			Assert.Equal(all, scene.IsForeground);
		}
		gm.CreateConfirmationDialog("confirm", "T", "C", got.Add).OnButtonClicked();
		DialogConfirmation confirmation = gm.CreateConfirmationDialog("x", "T", "C", got.Add);
		confirmation.closeAction = got.Add;
		confirmation.OnClose();
		Assert.True(scene.IsForeground);
		Assert.Equal(new[] { "yes " + data, "no n", "close one", "close all", "confirm", "closed" }, got);
	}

	// Colour names must match the enum exactly: an unknown one is ignored and skips the later ones.
	[Fact]
	public void UnknownColourNameLeavesTheButtons()
	{
		Splash();
		Dialog2Buttons dialog = Find<GameManager>().CreateYesNoDialog("{\"positiveColor\":\"green\",\"negativeColor\":\"Blue\"}", "T", "C", "Y", "N", null);
		Assert.NotNull(dialog);
		Assert.Null(dialog.bgPositiveButton.sprite);
		Assert.Null(dialog.bgNegativeButton.sprite);
	}

	// Audio: music switches through the fade snapshots; the music setting is stored and read back.
	[Fact]
	public void MusicSwitchesWithAFadeAndItsSettingIsStored()
	{
		Splash();
		AudioController audio = Find<AudioController>();
		SplashScene scene = Find<SplashScene>();
		AudioClip first = Clip(60), second = Clip(60);
		scene.PlayMusic(first);
		EngineHost.RunFor(0.7f);
		scene.PlayMusic(second);
		Assert.Same(audio.volumeDown, AudioMixerSnapshot.Current);
		Assert.Same(first, audio.audioSource.clip);
		EngineHost.RunFor(0.35f);
		Assert.Same(second, audio.audioSource.clip);
		Assert.True(audio.audioSource.isPlaying);
		Assert.Same(audio.volumeUp, AudioMixerSnapshot.Current);

		audio.SetMusicValue(0.4f);
		Assert.Equal(0.4f, audio.audioSource.volume);
		Assert.Equal(0.4f, PlayerPrefs.GetFloat(AudioController.MUS_KEY));
		audio.TurnOff();
		Assert.False(Find<GameManager>().SOUND_ENABLE);
		scene.PlayMusic(first);
		EngineHost.RunFor(0.7f);
		Assert.Same(second, audio.audioSource.clip);
		audio.TurnOn();
		Assert.True(audio.IsTurnOn());
		Assert.Equal(1f, audio.GetValue());
	}

	// SFX: an element is busy for its clip's length, the pool grows while all are busy and reuses an
	// idle one; an id past the clips, or one without a clip, plays nothing.
	[Fact]
	public void SfxPoolGrowsWhileAllAreBusy()
	{
		Splash(core => core.GetComponent<AudioController>().sfxClip = new[] { Clip(1), null });
		AudioController audio = Find<AudioController>();
		List<AudioElement> elements = (List<AudioElement>)Field(audio, "elements");
		audio.PlaySfx(SFX_ID.SELECT);
		audio.PlaySfx(SFX_ID.SELECT);
		Assert.Equal(2, elements.Count(e => e.IsPlaying));
		EngineHost.RunFor(0.9f);
		Assert.True(elements[0].IsPlaying);
		EngineHost.RunFor(0.2f);
		Assert.False(elements[0].IsPlaying);
		audio.PlaySfx(SFX_ID.SELECT);
		Assert.Equal(2, elements.Count);
		audio.PlaySfx(SFX_ID.CANCEL);
		audio.PlaySfx(SFX_ID.POP);
		Assert.Equal(1, elements.Count(e => e.IsPlaying));
	}

	// UI effects: the gradient colours vertices from bottom to top; the logo takes its sprite's
	// size, 0.8 of it on narrow screens; enum names are parsed and cached under the lower-cased
	// key.
	[Fact]
	public void GradientLogoSizeAndEnumParsing()
	{
		Gradient gradient = new GameObject("Title", typeof(Text)).AddComponent<Gradient>();
		gradient.topColor = new Color32(255, 0, 0, 255);
		gradient.bottomColor = new Color32(0, 0, 255, 255);
		VertexHelper mesh = new VertexHelper();
		foreach (float y in new[] { -10f, 30f, 10f })
			mesh.AddVert(new UIVertex { position = new Vector3(0, y, 0) });
		gradient.ModifyMesh(mesh);
		List<UIVertex> verts = new List<UIVertex>();
		mesh.GetUIVertexStream(verts);
		Assert.Equal(new byte[] { 0, 255, 127 }, verts.Select(v => v.color.r));
		Assert.Equal(new byte[] { 255, 0, 127 }, verts.Select(v => v.color.b));

		foreach (int width in new[] { 1280, 1024 })
		{
			Screen.width = width;
			Screen.height = width == 1280 ? 720 : 768;
			Image logo = new GameObject("Logo").AddComponent<Image>();
			logo.sprite = NewSprite(200, 100);
			logo.gameObject.AddComponent<GameLogo_AutoSetNativeSize>();
			EngineHost.Frame();
			float scale = width == 1280 ? 1f : 0.8f;
			Assert.Equal(200 * scale, logo.rectTransform.sizeDelta.x, 3);
			Assert.Equal(100 * scale, logo.rectTransform.sizeDelta.y, 3);
		}

		Assert.Equal(Dialog2Buttons.BackgroundColor.Blue, EnumParser.ConvertToEnum(BgColor, "Blue"));
		Assert.Equal(Dialog2Buttons.BackgroundColor.Blue, EnumParser.EnumDB["BackgroundColor.blue"]);
	}

	// Parsing ignores case, as the cache key does, and caches nothing on failure.
	[Fact]
	public void EnumKeyCase()
	{
		Assert.Throws<ArgumentException>(() => EnumParser.ConvertToEnum(BgColor, "Purple"));
		Assert.False(EnumParser.EnumDB.ContainsKey("BackgroundColor.purple"));
		Assert.Equal(Dialog2Buttons.BackgroundColor.Red, EnumParser.ConvertToEnum(BgColor, "red"));
		Assert.Equal(Dialog2Buttons.BackgroundColor.Red, EnumParser.ConvertToEnum(BgColor, "rED"));
	}

	// New-version notice: the splash's GameCore checks the version against what the server
	// publishes (relative to this client).
	static GameObject Check(int latest, int minimum)
	{
		GameObject core = Scenes.BuildGameCore();
		Scenes.Register(core);
		SceneManager.LoadScene("Splash");
		int client = GameConfigs.GameClientVersion;
		core.GetComponent<CaldeZa.PhoenixSDK>().PublishVersion(client + latest, client + minimum, "https://example.com/new");
		EngineHost.RunFrames(2);
		return core;
	}

	// Then the main menu opens.
	static void Menu(int latest, int minimum)
	{
		MenuScene(Check(latest, minimum));
		SceneManager.LoadScene("MainMenu");
		EngineHost.RunFrames(3);
	}

	[Fact]
	public void NewerVersionShowsTheNoticeOnce()
	{
		Menu(1, 0);
		Assert.Equal(1, PlayerPrefs.GetInt(GameConfigs.KEY_IS_CHECKED_NEW_VERSION));
		Dialog2Buttons notice = Find<Dialog2Buttons>();
		Assert.Equal(Key("_DIALOG_CONTENT_NEW_VERSION"), notice.txtContent.text);
		notice.OnButtonYesClicked();
		Assert.Equal(new[] { "https://example.com/new" }, Application.OpenedURLs);
		EngineHost.RunFrames(3);
		Assert.Null(Find<Dialog2Buttons>());
	}

	// An unsupported version gets the forced notice, which the back key does not close: it quits.
	[Fact]
	public void UnsupportedVersionForcesTheUpdateAndBackQuits()
	{
		Menu(0, 1);
		Assert.Null(Find<Dialog2Buttons>());
		Assert.Equal(Key("_DIALOG_CONTENT_FORCE_UPDATE"), Find<DialogConfirmation>().txtContent.text);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		Assert.True(Application.QuitRequested);
		Assert.NotNull(Find<DialogConfirmation>());
	}

	// An up-to-date client clears a notice flag left from an earlier start.
	[Fact]
	public void CurrentVersionClearsAnOldNotice()
	{
		PlayerPrefs.SetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, 1);
		Check(0, 0);
		Assert.Equal(0, PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE));
		Assert.Equal(1, PlayerPrefs.GetInt(GameConfigs.KEY_IS_CHECKED_NEW_VERSION));
	}
}
