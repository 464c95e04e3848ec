/// <summary>
/// UI sound ids; each value is an index into AudioController.sfxClip, so the clip array follows this order.
/// </summary>
public enum SFX_ID
{
	SELECT,
	CANCEL,
	OPEN,
	CLOSE,
	POP
}
