/*
 * Fills the credits text on enable, inserting four localized names, each wrapped in a blue color
 * tag, into the localized credits format string.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;

public class DialogCredit : BaseGameDialog 
{

    public Text contentText;

    private void OnEnable()
    {
        string publisher = "<color=#3FA3F8>" + MyLocalizationManager.LoadKey("_CREDITS_PUBLISHER") + "</color>";
        string developer = "<color=#3FA3F8>" + MyLocalizationManager.LoadKey("_CREDITS_DEVELOPER") + "</color>";
        string CaldeZaTeam = "<color=#3FA3F8>" + MyLocalizationManager.LoadKey("_CREDITS_CALDEZA_TEAM") + "</color>";
        string SOEQA = "<color=#3FA3F8>" + MyLocalizationManager.LoadKey("_CREDITS_SOE_QA") + "</color>";
        contentText.text = string.Format(MyLocalizationManager.GetCredits(), publisher, developer, CaldeZaTeam, SOEQA);
    }

    /// <summary>
    /// Start runs after the first OnEnable, so this version line follows the formatted credits.
    /// </summary>
    void Start()
    {
        contentText.text += "\n \n";
        contentText.text += "<color=#3FA3F8>Wrapper v1.0.1</color>";
    }
	
	public void OnButtonCloseClicked()
	{
		sceneController.CurrentGameScene.CloseAllDialog (this);
	}
}
