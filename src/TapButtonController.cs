/*
 * Acts as a one-way tab toggle. Init sets the state and the callback. A tap on an inactive tab
 * activates it and invokes the callback, while a tap on an active tab does nothing. DeActiveTap
 * switches the tab off without calling back, and the two objects always show opposite states.
 */
using UnityEngine;

public class TapButtonController : MonoBehaviour
{
    public GameObject mActiveObj;
    public GameObject mInActiveObj;

    bool mIsActive;

    public System.Action showLeaderboardAction;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(bool active, System.Action callback = null)
    {
        showLeaderboardAction = callback;

        mIsActive = active;
        mActiveObj.SetActive(mIsActive);
        mInActiveObj.SetActive(!mIsActive);
    }

    public void OnTapClicked()
    {
        if (mIsActive)
        {
            return;
        }

        mIsActive = !mIsActive;
        mActiveObj.SetActive(mIsActive);
        mInActiveObj.SetActive(!mIsActive);

        if (showLeaderboardAction != null)
            showLeaderboardAction();
    }

    public void DeActiveTap()
    {
        if(!mIsActive)
        {
            return;
        }

        mIsActive = false;
        mActiveObj.SetActive(mIsActive);
        mInActiveObj.SetActive(!mIsActive);
    }
}
