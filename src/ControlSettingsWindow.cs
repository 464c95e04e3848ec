/*
 * Closes the control settings window, first saving the input settings through GameInputController
 * and then destroying the window's own game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlSettingsWindow : MonoBehaviour
{
    [SerializeField]
    private ButtonSettingGroup _BtnSettingGrp;
    [SerializeField]
    private Slider _SliderSensitivity;
    [SerializeField]
    private Button _BtnTellMeMore;

    public void OnClickClose()
    {
        GameInputController.Instance.SaveInputSettings();
        DestroyObject(this.gameObject);
    }

    public void OnClickTellMeMore()
    {

    }

    public void OnSliderSensitivyChange()
    {

    }
}
