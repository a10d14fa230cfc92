/*
 * Extension methods compute a tk2d camera's resolution and screen extents, adjusted for the
 * current screen orientation and the active override's fit-width or fit-height mode. Both first
 * orient the native resolution, then rescale the axis not being fitted by the ratio of native to
 * target size along the fitted axis. With any other mode, the resolution comes back only oriented
 * and the extents stay zero.
 */
using UnityEngine;

public static class tk2dCameraExt {

	public static Vector2 GetOverrideResolution(this tk2dCamera cam)
	{
        Vector2 curResolution = Vector2.zero;

        // In portrait the native width and height are always swapped, whereas GetOverrideExtents
        // swaps them only when the orientation disagrees with the resolution's shape.
        if (Screen.orientation == ScreenOrientation.Portrait) {
            curResolution = new Vector2 (cam.NativeResolution.y, cam.NativeResolution.x);
        } else {
            curResolution = cam.NativeResolution;
        }

		switch (cam.CurrentResolutionOverride.autoScaleMode)
		{
			case tk2dCameraResolutionOverride.AutoScaleMode.FitWidth:
			{
				// For example, native width 1080 with target 640x960 gives ratio 1.6875 and height
				// 1620.
				var ratio = curResolution.x / cam.TargetResolution.x;
				curResolution.y = cam.TargetResolution.y * ratio;
			}
			break;

			case tk2dCameraResolutionOverride.AutoScaleMode.FitHeight:
			{
				var ratio = curResolution.y / cam.TargetResolution.y;
				curResolution.x = cam.TargetResolution.x * ratio;
			}
			break;
		}

		return curResolution;
	}

	public static Vector2 GetOverrideExtents(this tk2dCamera cam)
	{
		// With a forced editor resolution, the camera's own extents are returned without any
		// orientation or ratio adjustment.
		if (cam.forceResolutionInEditor)
		{
			return cam.ScreenExtents.size;
		}

		Vector2 curExtents = Vector2.zero;
		Vector2 curNativeResolution = Vector2.zero;

		curNativeResolution = cam.NativeResolution;
		if (Screen.orientation == ScreenOrientation.Portrait) {		// 세로일 경우
			if (cam.NativeResolution.x > cam.NativeResolution.y) {	// 해상도 x가 y보다 크면
				curNativeResolution = new Vector2 (cam.NativeResolution.y, cam.NativeResolution.x);	// 세로 해상도로 변경함
			}
		} else {														// 가로일 경우
			if (cam.NativeResolution.y > cam.NativeResolution.x) {	// 해상도 y가 x보다 크면
				curNativeResolution = new Vector2(cam.NativeResolution.y, cam.NativeResolution.x);		// 가로 해상도로 변경함
			}
		}

		switch (cam.CurrentResolutionOverride.autoScaleMode)
		{
			case tk2dCameraResolutionOverride.AutoScaleMode.FitWidth:
			{
				var ratio = curNativeResolution.x / cam.TargetResolution.x;

				curExtents.x = cam.NativeScreenExtents.width;
				curExtents.y = cam.NativeScreenExtents.height * ratio;
			}
			break;

			case tk2dCameraResolutionOverride.AutoScaleMode.FitHeight:
			{
				var ratio = curNativeResolution.y / cam.TargetResolution.y;

				curExtents.x = cam.NativeScreenExtents.width * ratio;
				curExtents.y = cam.NativeScreenExtents.height;
			}
			break;
		}

		return curExtents;
	}
}
