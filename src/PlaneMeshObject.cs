using UnityEngine;

/// <summary>
/// A flat coloured quad (a hole's halo, an edge line); its colour is the one it is drawn in.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class PlaneMeshObject : MonoBehaviour
{
    [SerializeField]
    private Color _color = Color.white;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }
}
