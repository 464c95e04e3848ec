// The engine's part: builds what the GameCore prefab and the scenes would hold in the editor.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Zenject;

public static class Scenes
{
	// The GameCore prefab: every component PhoenixInstaller binds, plus ServicesManager.
	public static GameObject BuildGameCore()
	{
		GameObject core = EngineHost.CreatePrefab("GameCore");
		core.AddComponent<NetworkManager>();
		core.AddComponent<AccountManager>();
		GameManager gameManager = core.AddComponent<GameManager>();
		gameManager.Dialog2Buttons = Dialog<Dialog2Buttons>();
		gameManager.DialogConfirmation = Dialog<DialogConfirmation>();
		gameManager.DialogLoading = Dialog<DialogLoading>();
		core.AddComponent<SceneController>();
		AudioController audio = core.AddComponent<AudioController>();
		audio.audioSource = core.AddComponent<AudioSource>();
		audio.volumeDown = new AudioMixerSnapshot();
		audio.volumeUp = new AudioMixerSnapshot();
		GameObject element = EngineHost.CreatePrefab("AudioElement");
		audio.prefab = element.AddComponent<AudioElement>();
		audio.prefab.audioSource = element.AddComponent<AudioSource>();
		audio.sfxClip = new AudioClip[0];
		core.AddComponent<AdsManager>();
		core.AddComponent<AnalyticsManager>();
		core.AddComponent<GameInputController>();
		core.AddComponent<CaldeZa.PhoenixSDK>();
		core.AddComponent<SaveManager>();
		core.AddComponent<CloudSaveManager>();
		core.AddComponent<FacebookManager>();
		core.AddComponent<WebviewManager>();
		core.AddComponent<IAPManager>();
		core.AddComponent<PushNotificationManager>();
		core.AddComponent<ServicesManager>();
		return core;
	}

	// A dialog prefab whose UI fields (Text, Image, Button..., GameObject) point at children named
	// after them, as the editor would wire them.
	public static T Dialog<T>() where T : MonoBehaviour
	{
		GameObject root = EngineHost.CreatePrefab(typeof(T).Name);
		T dialog = root.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if (t != typeof(GameObject) && t.Namespace != "UnityEngine.UI" || t.IsAbstract || f.GetValue(dialog) != null)
				continue;
			GameObject child = new GameObject(f.Name);
			child.transform.SetParent(root.transform);
			f.SetValue(dialog, t == typeof(GameObject) ? child : child.AddComponent(t));
		}
		return dialog;
	}

	// A scene root holding the SceneContext with the PhoenixInstaller, and the canvas.
	public static GameObject BuildContext(GameObject gameCore)
	{
		GameObject context = new GameObject("SceneContext");
		PhoenixInstaller installer = context.AddComponent<PhoenixInstaller>();
		installer.gameCore = gameCore;
		context.AddComponent<SceneContext>().installers.Add(installer);
		GameObject canvas = new GameObject("Canvas");
		canvas.tag = "Canvas";
		canvas.AddComponent<Canvas>();
		return canvas;
	}

	public static void Register(GameObject gameCore)
	{
		EngineHost.RegisterScene("Splash", () =>
		{
			BuildContext(gameCore);
			new GameObject("SplashScene").AddComponent<SplashScene>();
		});
		EngineHost.RegisterScene("Game", () =>
		{
			GameObject canvas = BuildContext(gameCore);
			GameObject screen = new GameObject("GameScreen");
			screen.transform.SetParent(canvas.transform);
			GameObject fps = new GameObject("FPS");
			fps.transform.SetParent(canvas.transform);
			PhoenixManager phoenix = new GameObject("PhoenixManager").AddComponent<PhoenixManager>();
			phoenix.mainTexture = screen.AddComponent<RawImage>();
			phoenix.txtFPS = fps.AddComponent<Text>();
			// The touch controls: InControl's TouchManager with the start button among its children.
			GameObject touch = new GameObject("TouchManager");
			touch.transform.SetParent(canvas.transform);
			touch.AddComponent<InControl.TouchManager>();
			new GameObject("TouchButtonStart").transform.SetParent(touch.transform);
		});
	}

	// The emulator frame as the screen shows it: the top-left 320x224 of the texture, rows flipped
	// back from Unity's bottom-first order.
	public static Texture2D ScreenShot(PhoenixManager phoenix)
	{
		Texture2D texture = (Texture2D)phoenix.mainTexture.texture;
		int width = phoenix.videoHandler.WIDTH, height = phoenix.videoHandler.HEIGHT;
		Texture2D shot = new Texture2D(width, height, TextureFormat.RGBA32, false);
		for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++)
				shot.SetPixel(x, y, texture.GetPixel(x, texture.height - 1 - y));
		return shot;
	}
}
