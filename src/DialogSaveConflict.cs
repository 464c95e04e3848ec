/*
 * Shows cloud and device saves side by side, one column of slot buttons each, and lets the player
 * tick up to three slots in total before the OK button unlocks. Awake builds the button columns.
 * Each OnEnable refreshes them from the account's cloud save list and the local GameSave and
 * attaches click listeners. OnClickClose strips those listeners again, so the next opening does
 * not stack handlers. Each click toggles a slot through OnClickSlot and then re-evaluates the OK
 * button.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogSaveConflict : BaseGameDialog
{
    public GameObject mPrefabButton;
    public Transform mGroupCloud;
    public Transform mGroupDevice;
    public MyClasses.MyUGUIButton mBtnOK;

    List<ButtonSaveSlot> mListCloudSave;
    List<ButtonSaveSlot> mListDeviceSave;

    void Awake()
    {
        mListCloudSave = new List<ButtonSaveSlot>();
        // Instantiates prefab buttons until the group holds MAX_SLOT children and keeps each new
        // ButtonSaveSlot in the list; parenting with worldPositionStays false keeps the prefab's
        // local layout.
        while (mGroupCloud.childCount < GameSave.MAX_SLOT)
        {
            GameObject obj = Instantiate(mPrefabButton);
            obj.transform.SetParent(mGroupCloud, false);
            mListCloudSave.Add(obj.GetComponent<ButtonSaveSlot>());
        }

        mListDeviceSave = new List<ButtonSaveSlot>();
        while (mGroupDevice.childCount < GameSave.MAX_SLOT)
        {
            GameObject obj = Instantiate(mPrefabButton);
            obj.transform.SetParent(mGroupDevice, false);
            mListDeviceSave.Add(obj.GetComponent<ButtonSaveSlot>());
        }
    }

    void OnEnable()
    {
        AccountManager accountManager = AccountManager.Instance;
        GameSave gameSave = AccountManager.Instance.GameSaveManager;

        // Slot i pairs the i-th cloud entry with device slot i; a slot with no data is shown
        // disabled and gets no listener.
        for (int i = 0; i < GameSave.MAX_SLOT; ++i)
        {
            ButtonSaveSlot cloudSlot = mListCloudSave[i];

            if (i < accountManager.ListCloudSaveInfo.Count)
            {
                // Cloud dates arrive as strings in the same day/month/year pattern that SetData
                // displays, and they are parsed with the invariant culture so the device locale
                // cannot change the result.
                var time = System.DateTime.ParseExact(accountManager.ListCloudSaveInfo[i].dateUpdate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                cloudSlot.SetData(i, MyClasses.MyTime.ConvertDateTimeToUnixTime(time));
                cloudSlot.SetEnable(true);
                cloudSlot.SetCheck(false);
                cloudSlot.Button.onClick.AddListener(() => { OnClickSlot(cloudSlot); });
            }
            else
            {
                cloudSlot.SetEnable(false);
            }

            ButtonSaveSlot deviceSlot = mListDeviceSave[i];

            if (gameSave.IsExist(i))
            {
                deviceSlot.SetData(i, gameSave.GetSlotModifyTime(i));
                deviceSlot.SetEnable(true);
                deviceSlot.SetCheck(false);
                deviceSlot.Button.onClick.AddListener(() => { OnClickSlot(deviceSlot); });
            }
            else
            {
                deviceSlot.SetEnable(false);
            }
        }

        // Nothing is checked after a refresh, so OK starts locked and greyed.
        _SetButtonOKEable(false);
    }

    /// <summary>
    /// Counts checked slots across both columns; with two checked cloud slots and one checked
    /// device slot it returns 3.
    /// </summary>
    int _CountChoice()
    {
        int count = 0;
        for (int i = 0; i < GameSave.MAX_SLOT; ++i)
        {
            if (mListCloudSave[i].IsCheck)
            {
                count++;
            }
            if (mListDeviceSave[i].IsCheck)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// OK is enabled as soon as any slot in either column is checked, and disabled otherwise.
    /// </summary>
    void _RefreshButtonOK()
    {
        for (int i = 0; i < GameSave.MAX_SLOT; ++i)
        {
            if (mListCloudSave[i].IsCheck || mListDeviceSave[i].IsCheck)
            {
                _SetButtonOKEable(true);
                return;
            }
        }

        _SetButtonOKEable(false);
    }

    void _SetButtonOKEable(bool isEnable)
    {
        mBtnOK.SetEnable(isEnable);
        mBtnOK.SetGray(!isEnable);
    }

    /// <summary>
    /// Listeners are removed here because OnEnable adds new ones on every opening.
    /// </summary>
    public void OnClickClose()
    {
        for (int i = 0; i < GameSave.MAX_SLOT; ++i)
        {
            mListCloudSave[i].Button.onClick.RemoveAllListeners();
            mListDeviceSave[i].Button.onClick.RemoveAllListeners();
        }

        OnCloseClicked("");
    }

    /// <summary>
    /// Reads each slot's check state into per-column arrays, then closes the dialog the same way
    /// the close button does.
    /// </summary>
    public void OnClickOK()
    {
        bool[] cloudIsChecks = new bool[GameSave.MAX_SLOT];
        bool[] deviceIsChecks = new bool[GameSave.MAX_SLOT];

        for (int i = 0; i < GameSave.MAX_SLOT; ++i)
        {
            cloudIsChecks[i] = mListCloudSave[i].IsCheck;
            deviceIsChecks[i] = mListDeviceSave[i].IsCheck;
        }

        OnClickClose();
    }

    public void OnClickSlot(ButtonSaveSlot slot)
    {
        if (slot.IsCheck)
        {
            slot.SetCheck(false);
        }
        else
        {
            // Checking is refused once three slots are already checked, so a fourth click leaves
            // its slot unchecked; unchecking is always allowed.
            if (_CountChoice() < 3)
                slot.SetCheck(true);
        }

        _RefreshButtonOK();
    }
}
