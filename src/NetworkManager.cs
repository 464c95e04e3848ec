using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Connectivity as the device reports it, a delayed re-check and the no-internet retry hook.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	static NetworkManager mInstance;

	/// <summary>
	/// Called with true by OnConnectionRetry once the connection is back.
	/// </summary>
	public Action<bool> onRetryCallback;

	public static NetworkManager Instance { get { return mInstance; } }

	public bool IsConnect
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	void Awake()
	{
		mInstance = this;
	}

	/// <summary>
	/// Answers callback(IsConnect) after delay seconds.
	/// </summary>
	public void CheckConnection(Action<bool> callback, float delay)
	{
		StartCoroutine(_CheckConnection(callback, delay));
	}

	IEnumerator _CheckConnection(Action<bool> callback, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (callback != null) {
			callback(IsConnect);
		}
	}

	/// <summary>
	/// Retry action of the no-internet dialog: tests again and resumes onRetryCallback when online.
	/// </summary>
	public void OnConnectionRetry(string data)
	{
		if (IsConnect && onRetryCallback != null) {
			onRetryCallback(true);
		}
	}
}
