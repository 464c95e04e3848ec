using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene by name.
/// </summary>
public class SceneOpener : MonoBehaviour
{
	public void OpenScene(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}
}
