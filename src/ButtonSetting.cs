/*
 * Wraps one toggle row in a button-remapping list: it ties an InControl control type to a label
 * and to the Toggle found on its own object in Awake. A toggle change reaches OnChangeValue, which
 * hands this row to whatever handler was placed in OnChangeValueEvent, so one handler can serve
 * many rows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSetting : MonoBehaviour
{

    [SerializeField]
    private InControl.InputControlType _ControlType;
    [SerializeField]
    private Text _TxtButton;
    private Toggle _Toggle;

    public Action<ButtonSetting> OnChangeValueEvent;

    public InControl.InputControlType ControlType
    {
        get
        {
            return _ControlType;
        }

        set
        {
            _ControlType = value;
        }
    }

    public string ButtonName
    {
        get
        {
            return _TxtButton.text;
        }

        set
        {
            _TxtButton.text = value;
        }
    }

    /// <summary>
    /// Reads and writes the Toggle cached in Awake, so it is usable only after Awake has run.
    /// </summary>
    public bool IsOn
    {
        get
        {
            return _Toggle.isOn;
        }

        set
        {
            _Toggle.isOn = value;
        }
    }

    void Awake()
    {
        _Toggle = GetComponent<Toggle>();
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }




    /// <summary>
    /// Reads nothing from the toggle itself; the handler gets the row and reads IsOn from it.
    /// </summary>
    public void OnChangeValue()
    {
        if (OnChangeValueEvent != null)
        {
            OnChangeValueEvent(this);
        }
    }


}
