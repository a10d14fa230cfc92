// The host's part for screen parts that Unity's assets hold but no script names, so a blank
// placeholder lacks them: the two colour pickers of PlayBGColorPopup (a hue bar with a white end,
// a brightness bar, each a collider with a thumb, read through the popup camera) and the play
// scene's solution button with its count label.
using System;
using UnityEngine;

public static class Screens
{
    /// <summary>Pickers are 6 units wide and half a unit high; the hue bar sits 1 unit above the
    /// popup's centre, the brightness bar 1 unit below. On the 640 x 960 screen, seen through the
    /// popup camera, that is x 32..608 at y 576 and y 384.</summary>
    const float PickerWidth = 6f;

    public static void Register()
    {
        Engine.AssetProviders["PlayBGColorPopup"] = () =>
        {
            GameObject root = Engine.PlaceholderAsset("PlayBGColorPopup", typeof(PlayBGColorPopupHandler));
            Picker<ColorHuePicker>(root, "huePicker", 1f, 0.5f);
            Picker<ColorBrightnessPicker>(root, "brightnessPicker", -1f, 0f);
            return root;
        };

        Func<UnityEngine.Object> playScene = Engine.AssetProviders["PuzzlePlayScene"];
        Engine.AssetProviders["PuzzlePlayScene"] = () =>
        {
            GameObject root = (GameObject)playScene();
            GameObject button = root.transform.Find("btnSolution").gameObject;
            SolutionCtrl solution = button.AddComponent<SolutionCtrl>();
            solution.puzzleCtrl = root.GetComponentInChildren<PuzzleCtrl>(true);
            solution.textSolutions = button.transform.Find("textSolutions").gameObject.AddComponent<tk2dTextMesh>();
            return root;
        };
    }

    /// <summary>A bar that drags along x only; its white end is whiteWidth wide (0: none).</summary>
    static void Picker<T>(GameObject root, string name, float y, float whiteWidth) where T : Component
    {
        GameObject bar = root.transform.Find(name).gameObject;
        bar.transform.localPosition = new Vector3(0, y, 0);
        bar.AddComponent<BoxCollider>().size = new Vector3(PickerWidth, 0.5f, 1f);
        GameObject white = bar.transform.Find("white").gameObject;
        white.AddComponent<MeshRenderer>().size = new Vector3(whiteWidth, 0.5f, 1f);
        white.transform.localPosition = new Vector3((PickerWidth - whiteWidth) / 2f, 0, 0);
        HueDraggable draggable = bar.AddComponent<HueDraggable>();
        draggable.fixY = true;
        draggable.thumb = bar.transform.Find("thumb");
        draggable.white = white;
        bar.AddComponent<T>();
    }
}
