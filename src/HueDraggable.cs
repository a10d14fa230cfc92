/*
 * Turns mouse drags on this collider into a thumb position and sends the result as OnDrag, or
 * SetWhite when the thumb is in the white strip at the right end.
 */
using UnityEngine;

public class HueDraggable : MonoBehaviour
{
	
	public	bool fixX;
	public	bool fixY;
	
	public	float extra;

	public	Transform thumb;

	public	GameObject white;

	private	bool      dragging;
	private float    colSize;
	private float    halfColSize;
	private float	 whiteSize;

	void Awake ()
	{
		whiteSize = white.renderer.bounds.size.x;
		// The usable width is the collider width less extra, and half of it is the limit for the
		// thumb's local x.
		colSize = collider.bounds.size.x - extra;
		halfColSize = colSize * 0.5f;
	}

	void FixedUpdate ()
	{
		// Determine whether the drag has started
		if (Input.GetMouseButtonDown (0))
		{
			dragging = false;

			Ray ray = Scene.PopupCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// A drag begins only if the press ray hits this collider within 100 units.
			if (collider.Raycast(ray, out hit, 100.0f)) {
				dragging = true;
			}
		}
		
		// Stop dragging if the mouse goes up
		if (Input.GetMouseButtonUp (0))
			dragging = false;
		
		if (dragging && Input.GetMouseButton(0))
		{
			Vector3 mousePos = Scene.PopupCamera.ScreenToWorldPoint(Input.mousePosition);

			mousePos = collider.ClosestPointOnBounds(mousePos);

			SetThumbPosition(mousePos);

			if(thumb.localPosition.x > halfColSize-whiteSize) {
				Scene.SendMessage<PlayBGColorPopupHandler>("SetWhite", null);
			} else {
				
				// Maps local x from -half..+half to 1..0; with colSize 2, x = 0 gives 1 - 1/2 =
				// 0.5.
				Vector3 val = Vector3.one-((thumb.localPosition+Vector3.right*halfColSize) / colSize);
				SendMessage("OnDrag", val);
			}
		}
		
	}
	
	void SetDragPoint (Vector3 point)
	{
		// Places a 0..1 value back into world space: x = 1 lands at bounds.min.x and x = 0 at
		// colSize past it.
		point = (Vector3.one - point) * colSize + collider.bounds.min;

		SetThumbPosition (point);
	}
	
	// Set the thumb position based on a point specified in local world space.
	void SetThumbPosition (Vector3 point)
	{
		thumb.position = new Vector3(fixX ? thumb.position.x : point.x, fixY ? thumb.position.y : point.y, thumb.position.z);

		Vector3 val = thumb.localPosition;
		// Clamps the thumb's local x to ±halfColSize, so it never leaves the usable width.
		val.x = Mathf.Min(val.x, halfColSize);
		val.x = Mathf.Max(val.x, -halfColSize);

		thumb.localPosition = val;
		
	}
}
