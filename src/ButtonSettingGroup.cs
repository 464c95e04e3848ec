/*
 * Pairs two toggled rows into a button swap. The first row turned on is remembered. The next
 * different row turned on makes GameInputController swap the two control types, after which every
 * row is switched off and relabelled. InitDefault runs in Start and also subscribes the group's
 * handler to rows that have none yet.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonSettingGroup : MonoBehaviour
{

    /// <summary>
    /// Row waiting for a partner to swap with; null when no swap is pending.
    /// </summary>
    private ButtonSetting _LastSelectedButton;
    [SerializeField]
    private List<ButtonSetting> _ButtonSettingList = new List<ButtonSetting>();

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        InitDefault();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnBtnSettingGrpChangeValue(ButtonSetting btnSetting)
    {
        PhoenixDebug.Log(string.Format("[OnBtnSettingGrpChangeValue]{0}-{1}", btnSetting.name, btnSetting.IsOn));
        // Without the controller no swap can happen, so the pending row is left untouched.
        if (GameInputController.Instance == null)
        {
            return;
        }

        if (btnSetting.IsOn)
        {
            if (_LastSelectedButton != null && _LastSelectedButton != btnSetting)
            {
                // For example, turning on row A and then row B swaps A's and B's controls.
                // InitDefault then relabels both rows from the new mapping and switches them off.
                GameInputController.Instance.SwapButton(_LastSelectedButton.ControlType, btnSetting.ControlType);

                InitDefault();
                _LastSelectedButton = null;
            }
            else
            {
                _LastSelectedButton = btnSetting;
            }
        }
        else
        {
            // Any row turned off cancels the pending swap.
            _LastSelectedButton = null;
        }
    }

    private void InitDefault()
    {
        for (int i = 0; i < _ButtonSettingList.Count; i++)
        {
            ButtonSetting btnSetting = _ButtonSettingList[i];
            btnSetting.IsOn = false;
            btnSetting.ButtonName = GameInputController.Instance.GetNameBtnByCtrlType(btnSetting.ControlType);
            // Subscribes only when the row has no handler yet, so InitDefault running again after
            // each swap does not attach the handler twice.
            if (btnSetting.OnChangeValueEvent == null)
            {
                btnSetting.OnChangeValueEvent += OnBtnSettingGrpChangeValue;
            }
        }
    }

}
