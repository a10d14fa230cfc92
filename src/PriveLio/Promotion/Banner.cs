namespace PriveLio.Promotion
{
	/// <summary>
	/// A banner ad slot (the ad mediation layer is left out of the build; Director only keeps a field of this type).
	/// </summary>
	public class Banner
	{
	}
}
