// Stand-in for 2D Toolkit's UI input (tk2dUIItem, tk2dUIManager, tk2dUITouch): the host presses,
// moves and releases an item at screen positions; the item raises its events and each move
// raises the manager's OnInputUpdate, as tk2d does once per frame while a touch is held.
using System;
using UnityEngine;

public struct tk2dUITouch
{
    public Vector2 position;
}

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnRelease;

    public bool isHoverEnabled;

    /// <summary>Fits a default collider to the sprite; the collider here keeps the size it was given.</summary>
    public void UpdateDefaultColliderSize() { }

    public tk2dUITouch Touch { get; private set; }

    bool pressed;

    /// <summary>The host's finger goes down on the item at a screen position.</summary>
    public void Press(Vector2 screenPos)
    {
        Touch = new tk2dUITouch { position = screenPos };
        pressed = true;
        OnDown?.Invoke();
    }

    /// <summary>The held finger moves to a screen position.</summary>
    public void Move(Vector2 screenPos)
    {
        Touch = new tk2dUITouch { position = screenPos };
        tk2dUIManager.Instance.RaiseInputUpdate();
    }

    /// <summary>The finger lifts where it last was.</summary>
    public void Release()
    {
        if (!pressed) return;
        pressed = false;
        OnRelease?.Invoke();
    }
}

public class tk2dUIManager : MonoBehaviour
{
    static tk2dUIManager instance;

    public event Action OnInputUpdate;

    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject g = new GameObject("tk2dUIManager");
                DontDestroyOnLoad(g);
                instance = g.AddComponent<tk2dUIManager>();
            }
            return instance;
        }
    }

    public static tk2dUIManager Instance__NoCreate => instance;

    internal void RaiseInputUpdate() { OnInputUpdate?.Invoke(); }
}
