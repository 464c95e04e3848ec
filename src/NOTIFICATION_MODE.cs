/// <summary>
/// Reminder schedule used by NotificationDispatcher: TEST (seconds), QA (minutes), RELEASE (hours to days).
/// </summary>
public enum NOTIFICATION_MODE
{
	TEST,
	QA,
	RELEASE
}
