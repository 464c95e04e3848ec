namespace Framework.Ads
{
	/// <summary>
	/// Ad networks whose unit ids Configuration keeps.
	/// </summary>
	public enum IAdType
	{
		Mopub
	}
}
