/*
 * One pooled effect player that refuses a new clip while busy and counts the clip length down each
 * frame.
 */
using UnityEngine;

public class AudioElement : MonoBehaviour
{
	public AudioSource audioSource;

	private float timeRemain = 0;

	private bool isPlaying = false;

	public bool IsPlaying
	{
		get { return this.isPlaying; }
	}

	public bool Play (AudioClip clip)
	{
		if (this.IsPlaying)
			return false;
		
		isPlaying = true;
		audioSource.clip = clip;
		audioSource.Play ();
		timeRemain = clip.length;
		return true;

	}

	void Update ()
	{
		if (isPlaying)
		{
			// A 1.5 second clip frees the element after about 90 frames at 60 fps.
			timeRemain = timeRemain - Time.deltaTime;
			if (timeRemain <= 0)
			{
				isPlaying = false;
				timeRemain = 0;
			}
		}
	}

}
