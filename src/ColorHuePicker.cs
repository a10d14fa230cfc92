using UnityEngine;

public class ColorHuePicker : MonoBehaviour {
	
	// Set the color of the color hue picker based on the specified HSB color.
	void SetColor (HSBColor color) {
		// Set the position of the draggable
		SendMessage ("SetDragPoint", new Vector3 (color.h, 0.0f, 0.0f));
	}
	
	// Called by the draggable callback.
	void OnDrag (Vector3 point) {	
		// Only the drag point's x is forwarded, as the hue.
		Scene.SendMessage<PlayBGColorPopupHandler>("SetHue", point.x);
	}
	
}
