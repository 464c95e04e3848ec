/// <summary>
/// Shared enums.
/// </summary>
public static class EnumCollection
{
	/// <summary>
	/// Rows of the settings dialog; each row is a child object named after its member.
	/// GooglePlus is the Android name of the platform sign-in row (an alias of GameCenter).
	/// </summary>
	public enum SettingsType
	{
		GameCenter,
		GooglePlus = GameCenter,
		Facebook,
		Music,
		RestorePurchases,
		ControlSettings,
		Graphics,
		Credits
	}

	/// <summary>
	/// Push topics; the names are used verbatim as topic names.
	/// </summary>
	public enum SubscribedTopic
	{
		Under_13,
		Equal_Or_Greater_Than_13,
		Payers,
		Non_Payers,
		App_Version
	}
}
