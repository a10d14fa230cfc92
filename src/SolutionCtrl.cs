/*
 * Shows the player's "Solution" item count and, when the solution button is used, charges one item
 * per level the first time before turning on the puzzle's solution.
 */
using UnityEngine;

public class SolutionCtrl : MonoBehaviour 
{
	public tk2dTextMesh textSolutions;
	public PuzzleCtrl puzzleCtrl;
	
    void Awake()
    {
        PriveLio.Wallet.itemChangedCallback += OnChangeInventoryCount;
    }
    void OnDestroy()
    {
        PriveLio.Wallet.itemChangedCallback -= OnChangeInventoryCount;
    }

    void Start()
    {
        OnChangeInventoryCount(PriveLio.Wallet.Get("Solution"));
    }

	void OnChangeInventoryCount(PriveLio.InventoryItem item, int offset = 0)
	{
		// The wallet callback fires for every item, so changes to other items are ignored.
		if(item == null || item.id != "Solution")
		{
			return;
		}
		
		var count = item.count;
		// A zero count shows "+" as an invitation to buy; otherwise "x N".
		textSolutions.text = string.Format("{0}", count != 0 ? "x " + count : "+");
		textSolutions.Commit();
	}
	
	void OnBtnUseSolution(GameObject obj)
	{
		// A level that already has its solution saved is not charged again.
		if(!DataContainer.Data.currentLevel.record.solution)
		{
			var count = PriveLio.Wallet.GetItemCount("Solution");
			
			if(count <= 0)
			{
				// With no items, the player is only offered the store, and the solution stays off.
				PriveLio.Platform.SystemAlert("IDM_SOLUTION", "IDM_SOLUTION_NO", "IDM_YES", "IDM_NO", delegate(bool isOK) {
					if(isOK)
					{
						Scene.ShowPopup("StorePopupSolution", null, null);
					}
				});
				return;
			}
				
			DataContainer.Data.currentLevel.record.solution = true;
			DataContainer.Data.currentLevel.SaveContext();
			PriveLio.Wallet.Use("Solution", 1, null);
			PriveLio.Wallet.Save();
		}
		
		puzzleCtrl.solution = true;
	}
}
