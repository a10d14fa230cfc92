using UnityEngine;

public class ColorBrightnessPicker : MonoBehaviour {
	
	// Set the color of the color brightness picker based on the specified HSB color.
	void SetColor (HSBColor color) {
		// Set the position of the draggable
		SendMessage ("SetDragPoint", new Vector3 (color.b, color.b, 0.0f));
	}

	// Called by the draggable callback.
	void OnDrag (Vector3 point) {		
		// Only the drag point's x is forwarded, as the brightness.
		Scene.SendMessage<PlayBGColorPopupHandler>("SetBrightness", point.x);
	}
	
}
