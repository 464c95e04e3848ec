/*
 * Runs a main-menu background that alternates a video with a cross-fading slideshow of random
 * sprites. While a pressure touch is pressed hard, the video switches to a looping highlight view.
 * Update advances a timer only while the slideshow is enabled and no video plays, and starts
 * ShowNextSlide once the timer reaches timePerPage plus fadeTime. Two Image components swap the
 * foreground and background roles after each fade. After MAX_SLIDESHOW_COUNT slides, the video
 * plays again, and its end re-enables the slideshow.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SlideShowController : MonoBehaviour
{
	public Image foregroundImage;
	public Image backgroundImage;
	public Sprite[] allSprites;
	public Image blurImage;
	public VideoController videoController;
	public SlideShowItem[] slideShowItems;
	public Animator mainMenu_fadeInAnimator;

	public float timePerPage = 5.0f;
	public float fadeTime = 0.5f;

	private float currentTime;
	private int slideShowCount;
	private const int MAX_SLIDESHOW_COUNT = 2;
	/// <summary>
	/// Sprites not yet shown in the current round; when empty, it is refilled from allSprites minus
	/// the visible sprite.
	/// </summary>
	private List<Sprite> remainSprites = null;
	/// <summary>
	/// Pointer id of the tracked pressure touch, or -1 when none is tracked; onDeepTouch sets it.
	/// </summary>
	private int currentTouchID = -1;

	private bool isEnable = false;

	public bool Enable
	{ 
		get 
		{
			return isEnable;
		}

		set
		{
			if(value)
			{
				this.isEnable = true;
				// Enabling restarts the timer, so the next slide waits a full period.
				this.currentTime = 0;
				this.mainMenu_fadeInAnimator.StopPlayback();
			}
			else
			{
				this.isEnable = false;
			}
		}
	}

	void Start()
	{
		if (this.videoController != null)
		{
			videoController.onMoviePlay += onMoviePlay;
			videoController.onMoviePlayEnd += onMoviePlayEnd;
			videoController.PlayMovie();
		}
		foreach (SlideShowItem item in this.slideShowItems)
		{
			item.onDeepTouch += onDeepTouch;
			item.onDeepTouchReleased += onDeepTouchReleased;
		}
	}
	
	void OnDestroy()
	{
		if (this.videoController != null)
		{
			videoController.onMoviePlay -= onMoviePlay;
			videoController.onMoviePlayEnd -= onMoviePlayEnd;
		}
	}	

	// Update is called once per frame
	void Update ()
	{
		// Deep touch is checked before the early return, so it still runs while the slideshow is
		// paused or the video plays.
		updateDeepTouch(Time.deltaTime);

		if (!this.isEnable || (this.videoController != null && this.videoController.IsPlaying))
			return;

		this.currentTime += Time.deltaTime;
		// For example, with 5 s per page and a 0.5 s fade, a slide change starts after every 5.5 s
		// of enabled time.
		if (this.currentTime >= this.timePerPage + this.fadeTime)
		{
			this.currentTime = 0.0f;
			StartCoroutine(ShowNextSlide());
		}
	}

	private void updateBlurEffect(float size, float vibrancy)
	{
	}

	private void updateDeepTouch(float deltaTime)
	{
		if(currentTouchID >= 0 && TouchPressureHelper.Instance.touchPressureSupported)
		{
			if(TouchPressureHelper.Instance.isPressed(currentTouchID))
			{
				float pressureRatio = TouchPressureHelper.Instance.getPressure(currentTouchID)/TouchPressureHelper.Instance.getMaximumPossiblePressure(currentTouchID);
				// Pressure above 60% of the maximum switches the video to looping highlight mode
				// and pauses the slideshow.
				if(pressureRatio > 0.6f)
				{				
					if(!videoController.IsPlaying)
						videoController.PlayMovie();

                    if(videoController.Mode != VideoController.VideoMode.Highlight)
                    {
						this.isEnable = false;
                        this.videoController.Loop = true;
                        this.videoController.ChangeMode(VideoController.VideoMode.Highlight);
                    }

					float blurSize = pressureRatio * 2.0f;
					updateBlurEffect(blurSize, 0);
					TouchPressureHelper.touch3DVibrate(1001);
					
					videoController.mediaPlayer.SetVolume(1);
				}
			}
			else
			{
				// Releasing the touch restores slideshow mode, turns looping off and stops
				// tracking the touch.
				this.isEnable = true;
                videoController.Loop = false;
                videoController.ChangeMode(VideoController.VideoMode.SlideShow);
				this.currentTouchID = -1;

				updateBlurEffect(0, 0);
			}
		}
	}

	private void onDeepTouch(SlideShowItem sender, int pointerID, float ratio)
	{
		// Touches are ignored while the slideshow is disabled.
		if (!Enable)
			return;

		this.currentTouchID = pointerID;
	}

	private void onDeepTouchReleased(SlideShowItem sender, int pointerID)
	{
	}

	private void onMoviePlay()
	{
	}

	/// <summary>
	/// When the video finishes, it stops and the slideshow is re-enabled; ShowNextSlide plays it
	/// again after MAX_SLIDESHOW_COUNT slides.
	/// </summary>
	private void onMoviePlayEnd()
	{
		this.videoController.StopMovie();
		this.isEnable = true;
	}

	private IEnumerator ShowNextSlide()
	{
		// With a maximum of 2, two calls show slides, then the third plays the video and resets
		// the count.
		if (this.slideShowCount >= MAX_SLIDESHOW_COUNT)
		{
			this.videoController.PlayMovie();
			this.slideShowCount = 0;
			yield break;
		}		
		++this.slideShowCount;
		
		if (this.remainSprites == null || this.remainSprites.Count == 0)
		{
			this.remainSprites = new List<Sprite>(this.allSprites);
			// Only the first occurrence of the visible sprite is removed from the new pool.
			this.remainSprites.Remove(this.foregroundImage.sprite);
		}

		int nextIndex = Random.Range(0, this.remainSprites.Count);
		this.backgroundImage.sprite = this.remainSprites[nextIndex];
		this.backgroundImage.CrossFadeAlpha(1.0f, this.fadeTime, true);
		this.foregroundImage.CrossFadeAlpha(0.0f, this.fadeTime, true);

		// The drawn sprite leaves the pool, so a sprite listed once shows once per round.
		this.remainSprites.Remove(this.backgroundImage.sprite);

		// The extra 10 ms lets the fade finish before the roles swap.
		yield return new WaitForSeconds(this.fadeTime + 0.01f);

		// The image that faded in becomes the foreground for the next call.
		Image tmp = this.backgroundImage;
		this.backgroundImage = this.foregroundImage;
		this.foregroundImage = tmp;
	}
}
