// Stand-in for 2D Toolkit's camera (tk2dCamera, tk2dCameraResolutionOverride) and scrollable area
// (tk2dUIScrollableArea): the resolutions and extents the scripts read, for a portrait screen of
// the target resolution; nothing is drawn or scrolled.
using UnityEngine;

public class tk2dCameraResolutionOverride
{
    public enum AutoScaleMode { None, FitWidth, FitHeight, FitVisible, StretchToFit, ClosestMultipleOfTwo, PixelPerfect, Fill }

    public AutoScaleMode autoScaleMode = AutoScaleMode.FitWidth;
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    public Vector2 TargetResolution = new Vector2(640, 960);
    public bool forceResolutionInEditor;
    public tk2dCameraResolutionOverride CurrentResolutionOverride = new tk2dCameraResolutionOverride();

    /// <summary>The screen in pixels.</summary>
    public Vector2 NativeResolution => new Vector2(Screen.width, Screen.height);

    /// <summary>What the camera sees in world units, centred on it.</summary>
    public Rect ScreenExtents
    {
        get
        {
            Camera cam = GetComponent<Camera>();
            float height = cam.orthographicSize * 2f, width = height * Screen.width / Screen.height;
            return new Rect(-width / 2f, -height / 2f, width, height);
        }
    }

    public Rect NativeScreenExtents => ScreenExtents;
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public float ContentLength;
    public float VisibleAreaLength = 10f;
}
