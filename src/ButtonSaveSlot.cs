/*
 * Drives one save-slot entry. It fills in the slot number and save time, and it switches among its
 * new, enabled and disabled visuals plus a separate check mark. IsCheck counts a slot only when it
 * is checked and its enabled visual is showing, so hiding a slot through SetEnable(false) also
 * removes it from selection counts.
 */
using UnityEngine;
using UnityEngine.UI;

using MyClasses;

public class ButtonSaveSlot : MonoBehaviour
{
    public GameObject mObjNew;
    public GameObject mObjEnable;
    public GameObject mObjDisable;

    public GameObject mObjCheck;

    public Button mBtnButton;
    public Text mTxtGame;
    public Text mTxtDate;


    public Button Button
    {
        get
        {
            return mBtnButton;
        }
    }

    public bool IsCheck
    {
        get
        {
            return mObjEnable.activeSelf && mObjCheck.activeSelf;
        }
    }

    public void SetData(int slotIndex, long saveTime)
    {
        // Slot indices are zero-based but shown one-based: index 0 fills the localized format with
        // "1".
        mTxtGame.text = string.Format(MyLocalizationManager.LoadKey("_SAVE_LOAD_GAME"), (slotIndex + 1).ToString());
        
        // The stored seconds are turned back into a local-time date and shown in day/month/year
        // order.
        mTxtDate.text = MyTime.GetTimeSinceUnixEpoch(saveTime).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss");
    }

    public void SetNew(bool isNew)
    {
        mObjNew.SetActive(isNew);
        mObjEnable.SetActive(!isNew);
        mObjDisable.SetActive(false);
    }

    public void SetEnable(bool isEnable)
    {
        mObjNew.SetActive(false);
        mObjEnable.SetActive(isEnable);
        mObjDisable.SetActive(!isEnable);
    }

    public void SetCheck(bool isCheck)
    {
        mObjCheck.SetActive(isCheck);
    }
}
