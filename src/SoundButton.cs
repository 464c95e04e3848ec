/*
 * Caches the Animator, which RequireComponent guarantees on this object, when the component
 * starts.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class SoundButton : MonoBehaviour {

    private Animator anim;
    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator>();
	}

    private void ToggleSoundButton()
    {
    }
}
