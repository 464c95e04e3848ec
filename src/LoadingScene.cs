/*
 * On start, collects garbage, unloads unused assets, then loads the Game scene asynchronously,
 * with a delayed synchronous load only if already done.
 */
using System;
using MyClasses;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loading Scene
/// </summary>
public class LoadingScene : MonoBehaviour
{
	IEnumerator Start () {
		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();
		AsyncOperation async = Application.LoadLevelAsync ("Game");
		if (async.isDone) {
			yield return new WaitForSeconds (3);
			Application.LoadLevel("Game");
		}
	}
}
