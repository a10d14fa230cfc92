/// <summary>
/// The solution store: the hint store's screen for the shop items that give Solution.
/// </summary>
public class StorePopupSolutionHandler : StorePopupHandler
{
	protected override string ItemID
	{
		get { return "Solution"; }
	}
}
