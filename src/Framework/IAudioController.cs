using UnityEngine;

namespace Framework
{
	/// <summary>
	/// Music and SFX service; AudioController implements it and stores the music setting.
	/// </summary>
	public interface IAudioController
	{
		void SetMusicValue(float value);
		void TurnOn();
		void TurnOff();
		bool IsTurnOn();
		float GetValue();
		void FadeUp(float fadeTime);
		void FadeDown(float fadeTime);
		void PlayMusic(AudioClip sound);
		void StopMusic();
		void PlaySfx(AudioClip clip);
		void PlaySfx(SFX_ID id);
	}
}
