using UnityEngine;

/// <summary>
/// GameCore component that finds the loaded scene's BaseGameScene.
/// </summary>
public class SceneController : MonoBehaviour, ISceneController
{
	private BaseGameScene mCurrentGameScene;

	/// <summary>
	/// Looked up lazily, and again once a scene load has destroyed the previous one.
	/// </summary>
	public BaseGameScene CurrentGameScene
	{
		get
		{
			if (mCurrentGameScene == null)
			{
				mCurrentGameScene = FindObjectOfType<BaseGameScene>();
			}
			return mCurrentGameScene;
		}
	}
}
