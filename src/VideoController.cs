/*
 * Plays one named movie through MediaPlayerCtrl onto a RawImage that is moved between a slideshow
 * parent and a highlight parent. PlayMovie sets the mode and starts a coroutine that hides the
 * image, loads the file and hooks the ready, end and error callbacks. OnVideoReady then starts
 * playback, fades the image in, raises onMoviePlay and sets the volume. OnVideoEnd raises
 * onMoviePlayEnd and unhooks the callbacks, so each playback needs a new PlayMovie. ChangeMode
 * trades movie volume against the scene music.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class VideoController : MonoBehaviour
{
	public delegate void OnMoviePlay();
	public delegate void OnMoviePlayEnd();
    public enum VideoMode
    {
        SlideShow,
        Highlight
    }
	public MediaPlayerCtrl mediaPlayer;
	public string movieName;
	public RawImage movieTexture;
    public GameObject slideShowMovieRoot;
    public GameObject hilightMovieRoot;
    public BaseGameScene scene;

	public event OnMoviePlay onMoviePlay;
	public event OnMoviePlayEnd onMoviePlayEnd;
    public VideoMode Mode { get; internal set; }

    /// <summary>
    /// True from the start of routine_movie_play until StopMovie or an error; OnVideoEnd leaves it
    /// unchanged.
    /// </summary>
    public bool IsPlaying { get; internal set; }

    /// <summary>
    /// Reads and writes the player's loop flag directly; routine_movie_play sets it to true on
    /// every load.
    /// </summary>
    public bool Loop { get { return mediaPlayer.m_bLoop; } set{ mediaPlayer.m_bLoop = value; } }

	void OnVideoReady()
	{
		PhoenixDebug.Log("OnVideoReady", "");
		this.mediaPlayer.Play();
        // Only the root of the current mode shows, as ChangeMode left it.
        if (this.slideShowMovieRoot != null && Mode == VideoMode.SlideShow)
        {
            slideShowMovieRoot.SetActive(true);
        }

		movieTexture.CrossFadeAlpha(1.0f, 1.0f, true);

		if (onMoviePlay != null)
		{
			onMoviePlay();
		}

        GameManager managerHolder = FindObjectOfType<GameManager>();

        // Movie sound plays only in highlight mode with sound enabled, as ChangeMode set it;
        // otherwise it is muted under the scene music. A GameManager must exist in the scene.
        if (Mode == VideoMode.Highlight && managerHolder.SOUND_ENABLE == true)
        {
            this.mediaPlayer.SetVolume(1.0f);
        }
        else
        {
            this.mediaPlayer.SetVolume(0.0f);
        }		
    }

	void OnVideoEnd()
	{
		PhoenixDebug.Log("OnVideoEnd", "");
		if (onMoviePlayEnd != null)
		{
			onMoviePlayEnd();
		}
				
		// Unhooked so later player events stop reaching this controller until the next load hooks
		// them again.
		mediaPlayer.OnReady = null;
		mediaPlayer.OnEnd = null;
		mediaPlayer.OnVideoError = null;
	}

	void OnVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
	{
		this.IsPlaying = false;
		PhoenixDebug.Log("OnVideoError", "");
	}

	void Awake()
	{		
		this.IsPlaying = false;
	}

	// Use this for initialization
	void Start ()
	{
        if (this.slideShowMovieRoot != null)
        {
            // Both roots stay hidden until a mode is chosen.
            this.slideShowMovieRoot.SetActive(false);
        }

        if(this.hilightMovieRoot != null)
        {
            this.hilightMovieRoot.SetActive(false);
        }
	}

    public void ChangeMode(VideoMode mode)
    {
        // Unlike Start, this needs both roots and scene assigned.
        switch(mode)
        {
            case VideoMode.SlideShow:
                this.slideShowMovieRoot.SetActive(true);
                this.hilightMovieRoot.SetActive(false);
                this.movieTexture.transform.SetParent(this.slideShowMovieRoot.transform);
                this.mediaPlayer.SetVolume(0);
                this.scene.SetMusicVolume(1);
                break;

            case VideoMode.Highlight:
                this.slideShowMovieRoot.SetActive(false);
                this.hilightMovieRoot.SetActive(true);
                this.movieTexture.transform.SetParent(this.hilightMovieRoot.transform);
                this.mediaPlayer.SetVolume(1);
                this.scene.SetMusicVolume(0);
                break;
        }

        this.Mode = mode;
    }

    public void PlayMovie(VideoMode mode = VideoMode.SlideShow)
	{
		// An empty movieName makes the call do nothing and leaves the mode unchanged.
		if (!String.IsNullOrEmpty(this.movieName))
		{
            this.ChangeMode(mode);
			StartCoroutine(routine_movie_play(this.movieName));
		}
	}

	public void StopMovie()
	{
		// Also cancels a pending routine_movie_play.
		StopAllCoroutines();
		mediaPlayer.Stop();
		this.IsPlaying = false;
		this.slideShowMovieRoot.SetActive(false);
        this.hilightMovieRoot.SetActive(false);
	}
	
	IEnumerator routine_movie_play(string in_filename)
	{
		this.IsPlaying = true;
		
		if (this.slideShowMovieRoot != null)
		{
            this.slideShowMovieRoot.SetActive(false);
        }
				
		this.movieTexture.CrossFadeAlpha(0.0f, 0.1f, true);
		
		yield return null;

		mediaPlayer.Load(in_filename);

		// The callbacks are hooked on every load because OnVideoEnd clears them.
		mediaPlayer.OnReady = OnVideoReady;
		mediaPlayer.OnEnd = OnVideoEnd;
		mediaPlayer.OnVideoError = OnVideoError;

		mediaPlayer.m_bLoop = true;

		yield return null;
	}
}
