/*
 * Draws a cell's flow holes as equal coloured pie slices and spins them. Init hides every slice
 * and forgets the cell. SetData shows one slice per hole, up to the number of sprites, then starts
 * the endless spin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindMill : MonoBehaviour
{	
	public List<tk2dSprite> listSprite;
	
	[System.NonSerialized]
	public Cell cell;
	
	public void Init()
	{
		cell = null;
		for (int i=0; i<listSprite.Count; i++) 
		{
			listSprite[i].renderer.enabled = false;
		}
	}
	
	public void SetData(Cell cell)
	{
		this.cell = cell;
		
		int count = cell.listFlowHole.Count;
		for (int i=0; i<listSprite.Count; i++) 
		{
			if (i >= count) 
			{
				listSprite[i].renderer.enabled = false;
				continue;
			}
			
			listSprite[i].spriteName = string.Format("128circle_{0}piece", count);
			listSprite[i].color = cell.listFlowHole[i].color;

			listSprite[i].renderer.enabled = true;
			
			// Slice i is turned by 360/count × i degrees; with three holes that gives 0, 120 and
			// 240.
			listSprite[i].transform.localEulerAngles = Vector3.back * (360f / count * i);
		}
		
		StartCoroutine(Wheeling());
	}
	
	private IEnumerator Wheeling()
	{
		transform.localEulerAngles += Vector3.back * Random.Range(0f, 360f);
		
		// The spin speed is between 20 and 60 degrees per second, in either direction with even
		// odds, after a random starting angle.
		float angle1 = Random.Range(-20f, -60f);
		float angle2 = Random.Range(20f, 60f);
		float angle = Random.value < 0.5f ? angle1 : angle2;
		
		while (true) 
		{
			yield return 0;
			transform.localEulerAngles += Vector3.back * Time.deltaTime * angle;
		}
	}
}
