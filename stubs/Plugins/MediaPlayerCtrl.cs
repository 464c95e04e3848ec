// Stand-in for the MediaPlayerCtrl video player plug-in: a load becomes ready on a later frame; no frames are decoded.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_UNKNOWN, MEDIA_ERROR_IO }
	public delegate void VideoEnd();
	public delegate void VideoReady();
	public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

	public bool m_bLoop;
	public VideoReady OnReady;
	public VideoEnd OnEnd;
	public VideoError OnVideoError;

	string file;
	bool playing;
	float volume = 1f;

	public void Load(string strFileName)
	{
		file = strFileName;
		playing = false;
		EngineHost.Post(() => { if (this != null && file == strFileName && OnReady != null) OnReady(); });
	}

	public void Play() { playing = file != null; }
	public void Stop() { playing = false; }
	public void SetVolume(float fVolume) { volume = fVolume; }
}
