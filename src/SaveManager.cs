using UnityEngine;

/// <summary>
/// Holds the running emulator, set by PhoenixManager.Awake; null (destroyed) outside the game.
/// </summary>
public class SaveManager : MonoBehaviour
{
	public PhoenixManager phoenixManager;
}
