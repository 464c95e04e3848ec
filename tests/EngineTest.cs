using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MyClasses;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an unloaded world with PlayerPrefs and the data folder emptied. One data
// folder serves the whole run, since the game's static caches keep paths under it.
public abstract class EngineTest : IDisposable
{
	static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	protected EngineTest()
	{
		EngineHost.PersistentDataPath = DataPath;
		EngineHost.Reset();
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		// The slot folder that GameSave made on first use and keeps the path of, as the device keeps it.
		Directory.CreateDirectory(Path.Combine(DataPath, "Save"));
		// AdsManager.Init fills these once per process; each test's GameCore runs it again.
		foreach (var f in typeof(Framework.Ads.Configuration).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (f.GetValue(null) is System.Collections.IDictionary d) d.Clear();
	}

	public void Dispose() { EngineHost.Reset(); }

	// Builds GameCore and registers the scenes as the example does, then loads the named one.
	protected static void Load(string scene)
	{
		Scenes.Register(Scenes.BuildGameCore());
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
	}

	protected static object Field(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return f.GetValue(target);
		}
		throw new MissingFieldException(name);
	}

	protected static T Find<T>() where T : Object { return Object.FindObjectsOfType<T>().LastOrDefault(); }

	protected static string Key(string key) { return MyLocalizationManager.LoadKey(key); }

	// Engine frames with real time between them until done, at most about two seconds (the emulator
	// thread may lag under load).
	protected static void Until(Func<bool> done) { for (int i = 0; i < 300 && !done(); i++) { EngineHost.Frame(); System.Threading.Thread.Sleep(5); } }

	protected static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	// Points m's public GameObject and UI fields at children of root named after them, as the
	// editor wires them.
	protected static void Wire(MonoBehaviour m, GameObject root)
	{
		foreach (FieldInfo f in m.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if (t != typeof(GameObject) && t.Namespace != "UnityEngine.UI" || t.IsAbstract || f.GetValue(m) != null) continue;
			GameObject c = Child(root, f.Name);
			f.SetValue(m, t == typeof(GameObject) ? c : c.AddComponent(t));
		}
	}

	// A web view with the "NewsWebview" and "IconLoading" children its scene looks up, hidden.
	protected static void Webview(GameObject view)
	{
		Child(view, "NewsWebview").AddComponent<RectTransform>();
		Child(view, "IconLoading");
		view.SetActive(false);
	}

	protected static DialogSaveLoad SaveLoadPrefab()
	{
		DialogSaveLoad saveLoad = Scenes.Dialog<DialogSaveLoad>();
		saveLoad.mPrefabButton = Scenes.Dialog<ButtonSaveSlot>();
		saveLoad.mGroupSave = Child(saveLoad.gameObject, "Slots").transform;
		saveLoad.mPrefabDialogLoadingAd = Scenes.Dialog<DialogLoadingAd>();
		return saveLoad;
	}

	protected static void SignIn()
	{
		ServicesManager.Instance.PlatformSignin(null);
		EngineHost.RunFrames(10);
	}

	// Registers "Loading" (GameCore's context alone) and the MainMenu scene as the editor holds it:
	// MainMenuScene on the tagged Canvas, its UI fields on children named after them, the web
	// views, the animator holding the menu music, the slide show and movie, and the dialog prefabs.
	protected static void MenuScene(GameObject core)
	{
		EngineHost.RegisterScene("Loading", () => Scenes.BuildContext(core));
		EngineHost.RegisterScene("MainMenu", () =>
		{
			GameObject canvas = Scenes.BuildContext(core);
			MainMenuScene menu = canvas.AddComponent<MainMenuScene>();
			Wire(menu, canvas);
			Webview(menu.webviewNews);
			Webview(Child(canvas, "WebviewDorbetor"));
			menu.sceneOpener = canvas.AddComponent<SceneOpener>();
			MainMenuAnimator animator = Child(canvas, "MainMenu").AddComponent<MainMenuAnimator>();
			animator.mainMenu = menu;
			animator.backgroundMusic = AudioClip.Create("menu", 44100 * 120, 2, 44100, false);
			animator.flySfx = AudioClip.Create("fly", 44100, 1, 44100, false);
			SlideShowController show = animator.slideShow = Child(canvas, "SlideShow").AddComponent<SlideShowController>();
			Wire(show, show.gameObject);
			show.mainMenu_fadeInAnimator = animator.gameObject.AddComponent<Animator>();
			show.allSprites = new[] { Sprite.Create(null, default, default), Sprite.Create(null, default, default), Sprite.Create(null, default, default) };
			show.foregroundImage.sprite = show.allSprites[0];
			show.slideShowItems = new[] { Child(show.gameObject, "Item").AddComponent<SlideShowItem>() };
			VideoController video = show.videoController = Child(canvas, "Movie").AddComponent<VideoController>();
			Wire(video, video.gameObject);
			video.mediaPlayer = video.gameObject.AddComponent<MediaPlayerCtrl>();
			video.movieName = "menu.mp4";
			video.scene = menu;
			DialogSettings settings = Scenes.Dialog<DialogSettings>();
			foreach (string row in Enum.GetNames(typeof(EnumCollection.SettingsType)))
				Child(settings.gameObject, row);
			FacebookSignIn fb = Scenes.Dialog<FacebookSignIn>();
			fb.transform.SetParent(MyUtilities.FindObject(settings.gameObject, "Facebook").transform);
			menu.prefabSetting = settings;
			menu.prefabEmail = Scenes.Dialog<DialogSendMessage>();
			DialogControls controls = Scenes.Dialog<DialogControls>();
			Child(controls.gameObject, "LockDPad").AddComponent<Toggle>();
			Child(controls.gameObject, "Message_2").AddComponent<Text>();
			menu.prefabDialogControl = controls;
			DialogSaveLoad saveLoad = SaveLoadPrefab();
			menu.prefabSaveLoad = saveLoad;
			menu.prefabLoadingAd = saveLoad.mPrefabDialogLoadingAd;
			DialogStartGame start = Scenes.Dialog<DialogStartGame>();
			start.prefabDialogSaveLoad = saveLoad;
			start.prefabLoadingAd = menu.prefabLoadingAd;
			menu.prefabStartGame = start;
			menu.prefabRemoveAds = Scenes.Dialog<DialogRemoveAds>();
			menu.prefabDorbetorForever = Scenes.Dialog<DialogDorbetorForever>();
			// The newsletter's web view container is left empty on the prefab: it is found in the scene.
			DialogSubscribeNews news = Scenes.Dialog<DialogSubscribeNews>();
			news.mWebviewDorbetor = null;
			menu.prefabSubscribeNews = news;
		});
	}
}
