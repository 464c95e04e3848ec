using UnityEngine;

/// <summary>
/// GameCore component bound for injection; cloud saves themselves go through AccountManager.
/// </summary>
public class CloudSaveManager : MonoBehaviour
{
}
