using UnityEngine;

/// <summary>
/// A popup button that appears delay seconds after it is shown; while the script is disabled it
/// shows at once.
/// </summary>
public class ShowButton : MonoBehaviour
{
	public float delay = 0.5f;

	void OnEnable()
	{
		if (enabled && delay > 0f)
		{
			transform.localScale = Vector3.zero;
			Invoke("Show", delay);
		}
	}

	void Show()
	{
		transform.localScale = Vector3.one;
	}

	public void EnableCollider(bool enable)
	{
		collider.enabled = enable;
	}
}
