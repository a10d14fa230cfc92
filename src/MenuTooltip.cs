/*
 * Shows the tooltip only while its menu button is held down.
 */
using UnityEngine;

public class MenuTooltip : MonoBehaviour 
{
	public GameObject tooltip;

	void Start () 
	{
		tooltip.SetActive(false);
	}

	public void OnDown() 
	{
		tooltip.SetActive(true);
	}
	
	public void OnUp() 
	{
		tooltip.SetActive(false);
	}
}
