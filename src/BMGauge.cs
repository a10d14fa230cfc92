using UnityEngine;

/// <summary>
/// A bar filled to Percent (0 to 1) of its full width.
/// </summary>
public class BMGauge : MonoBehaviour
{
	public Transform bar;

	private float percent = 0f;

	public float Percent
	{
		get { return percent; }
		set
		{
			percent = Mathf.Clamp01(value);
			bar.localScale = new Vector3(percent, 1f, 1f);
		}
	}
}
