/*
 * Registers the game's core managers with the Zenject container, each resolved as a single
 * instance from the gameCore prefab, with ISceneController served by SceneController.
 */
using Zenject;
using UnityEngine;

public class PhoenixInstaller : MonoInstaller<PhoenixInstaller>
{
	//CoreGame
	public GameObject gameCore;

	/// <summary>
	/// After binding, the GameInputController on the gameCore object is disabled;
	/// PhoenixManager.Awake later sets its injected controller's enabled flag back to true.
	/// </summary>
	public override void InstallBindings()
	{
		Container.Bind<NetworkManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<AccountManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<GameManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<ISceneController>().To<SceneController> ().FromPrefab(gameCore).AsSingle();
		Container.Bind<AudioController>().FromPrefab(gameCore).AsSingle();
		Container.Bind<AdsManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<AnalyticsManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<GameInputController>().FromPrefab(gameCore).AsSingle();
		Container.Bind<CaldeZa.PhoenixSDK>().FromPrefab(gameCore).AsSingle();
		Container.Bind<SaveManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<CloudSaveManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<FacebookManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<WebviewManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<IAPManager>().FromPrefab(gameCore).AsSingle();
		Container.Bind<PushNotificationManager>().FromPrefab(gameCore).AsSingle();
		// Settings
		gameCore.GetComponent<GameInputController> ().enabled = false;
	}
}
