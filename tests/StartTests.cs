/*
 * Checks app start-up: the splash leaves exactly one GameManager and a GameCore clone, every
 * [Inject] field on live MonoBehaviours is filled, and ads are set up. The Game scene then runs
 * the emulator for twenty frames with real sleeps. Console output is captured for the emulator's
 * log, and the output texture, the FPS text and a screenshot are checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Framework.Ads;
using UnityEngine;
using Xunit;
using Zenject;

public class StartTests : EngineTest
{
	// App start: the splash binds and injects GameCore once, runs the first-time ads set-up, and
	// the game screen steps the emulator into the RawImage and FPS text.
	[Fact]
	public void SplashThenGameScreenRunsTheEmulator()
	{
		Load("Splash");
		EngineHost.RunFrames(5);

		Assert.Single(UnityEngine.Object.FindObjectsOfType<GameManager>());
		Assert.NotNull(GameObject.Find("GameCore(Clone)"));
		// Each type is walked from the concrete type up to, but not including, MonoBehaviour,
		// reading only the fields declared at each level so inherited private fields are included;
		// a null [Inject] field fails with its type.field name.
		foreach (MonoBehaviour m in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			for (Type t = m.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsDefined(typeof(InjectAttribute)))
						Assert.True(f.GetValue(m) != null, m.GetType().Name + "." + f.Name);

		SplashScene splash = UnityEngine.Object.FindObjectOfType<SplashScene>();
		AdsManager ads = UnityEngine.Object.FindObjectOfType<AdsManager>();
		Assert.True(splash.IsGameLoaded);
		Assert.True(ads.isAdsManagerInited);
		Assert.Equal("YOUR_FULLSCREEN_PHONE_UNIT", Configuration.getInterstitialAdUnit(IAdType.Mopub)[0]);
		Assert.True(ads.IsNativeAdLoaded(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX));

		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is redirected to capture the emulator's log and restored in finally, even
		// if loading fails.
		Console.SetOut(log);
		try
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
			// The 16 ms sleeps give the emulator wall-clock time between frames.
			for (int i = 0; i < 20; i++) { EngineHost.Frame(); Thread.Sleep(16); }
		}
		finally { Console.SetOut(console); }

		Assert.Contains("Data: 4096", log.ToString());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<GameManager>());
		PhoenixManager phoenix = UnityEngine.Object.FindObjectOfType<PhoenixManager>();
		Texture2D texture = (Texture2D)phoenix.mainTexture.texture;
		Assert.Equal(512, texture.width);
		Assert.Equal(256, texture.height);
		Assert.Contains("CAP: 60", phoenix.txtFPS.text);
		Texture2D shot = Scenes.ScreenShot(phoenix);
		// Some pixel in the top row must differ from pixel (0,100), so a frame of one flat colour
		// fails.
		Assert.True(Enumerable.Range(0, 320).Any(x => !shot.GetPixel(x, 0).Equals(shot.GetPixel(0, 100))));
		byte[] png = shot.EncodeToPNG();
		// The first four bytes are the start of the PNG file signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
	}
}
