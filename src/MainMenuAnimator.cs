/*
 * Exposes parameterless methods that pass the configured clips to the main menu's sound effect or
 * music playback, and that switch on the slide show. Each call does nothing when its target
 * reference is unset.
 */
using UnityEngine;
using System.Xml.Schema;

public class MainMenuAnimator : MonoBehaviour
{
	public AudioClip flySfx;
	public AudioClip stMapSfx;
	public AudioClip hoodUpSfx;

	public AudioClip backgroundMusic;

	public MainMenuScene mainMenu;

	public SlideShowController slideShow;

	public void PlayFlySfx() {
		if (mainMenu != null) {
			mainMenu.PlaySfx(flySfx);
		}
	}

	public void PlayStMapSfx() {
		if (mainMenu != null) {
			mainMenu.PlaySfx(stMapSfx);
		}
	}

	public void PlayHoodUpSfx() {
		if (mainMenu != null) {
			mainMenu.PlaySfx(hoodUpSfx);
		}
	}

	public void PlayMusic() {
		if (mainMenu != null) {
			mainMenu.PlayMusic(backgroundMusic);
		}
	}

	public void EnableSlideShow() {
		if (slideShow != null) {
			slideShow.Enable = true;
		}
	}
}
