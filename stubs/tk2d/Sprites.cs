// Stand-in for 2D Toolkit's sprites and text mesh (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite,
// tk2dTextMesh): each keeps a Renderer; colour, sprite name and text are kept as set, there is no
// sprite collection to draw from.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    /// <summary>The sprite names met so far, standing in for the collection's table of ids.</summary>
    static readonly List<string> spriteNames = new List<string>();

    [SerializeField] Color _color = Color.white;
    [SerializeField] int _spriteId;

    public Color color { get => _color; set => _color = value; }

    public int spriteId { get => _spriteId; set => _spriteId = value; }

    public string spriteName
    {
        get => _spriteId >= 0 && _spriteId < spriteNames.Count ? spriteNames[_spriteId] : "";
        set => _spriteId = GetSpriteIdByName(value);
    }

    public int GetSpriteIdByName(string name)
    {
        int id = spriteNames.IndexOf(name);
        if (id < 0)
        {
            spriteNames.Add(name);
            id = spriteNames.Count - 1;
        }
        return id;
    }

    public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }
    public bool SetSprite(string spriteName)
    {
        this.spriteName = spriteName;
        return true;
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    /// <summary>The sliced sprite's size in pixels.</summary>
    public Vector2 dimensions = new Vector2(50, 50);
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] string _text = "";
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;

    public string text { get => _text; set => _text = value ?? ""; }
    public Color color { get => _color; set => _color = value; }
    public Vector3 scale { get => _scale; set => _scale = value; }

    /// <summary>Builds the mesh from the text; there is no mesh here.</summary>
    public void Commit() { }
}
