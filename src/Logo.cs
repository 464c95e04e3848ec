/*
 * Plays a full-screen movie when the scene starts, then opens the scene named in sceneName.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour {
    public string sceneName;

	public void GoToNextScene () {
        // Needs a SceneOpener component on this same GameObject.
        this.GetComponent<SceneOpener>().OpenScene(sceneName);
	}

    void Start()
    {
        StartCoroutine(StartVideo());
    }
    IEnumerator StartVideo()
    {
        Handheld.PlayFullScreenMovie("Dorbetor_720.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        yield return new WaitForEndOfFrame();
        this.GoToNextScene();
    }
}
