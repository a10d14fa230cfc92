// The host's part for the board: the prefabs Unity would load from the play scene's assets
// (normal, bridge, block, bend and cross cells, a hole, a dummy hole, a windmill, an edge line),
// a PuzzleCtrl equipped with them as the play scenes hold it, and drags on its tk2dUIItem at the
// screen positions of cells seen through its camera.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Board
{
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>The play scenes, as the asset loader gives them, hold a board equipped with the prefabs.</summary>
    public static void Register()
    {
        foreach (string scene in new[] { "PuzzlePlayScene", "TimeAttackPlayScene" })
        {
            string name = scene;
            Engine.AssetProviders[name] = () =>
            {
                GameObject root = Engine.PlaceholderAsset(name, Engine.FindGameType(name + "Handler"));
                foreach (PuzzleCtrl ctrl in root.GetComponentsInChildren<PuzzleCtrl>(true))
                {
                    Equip(ctrl);
                }
                return root;
            };
        }
    }

    /// <summary>A live board on its own, as the play scene holds one: input area, camera, item
    /// root, pointer spot, background and the recyclers of the board prefabs.</summary>
    public static PuzzleCtrl Create()
    {
        var root = new GameObject("PuzzleCtrl");
        root.SetActive(false);
        root.AddComponent<tk2dUIItem>();
        PuzzleCtrl ctrl = root.AddComponent<PuzzleCtrl>();
        Equip(ctrl);
        root.SetActive(true);
        return ctrl;
    }

    /// <summary>Gives a board what the scene asset would: the parts it lacks and its prefabs.</summary>
    public static void Equip(PuzzleCtrl ctrl)
    {
        GameObject g = ctrl.gameObject;
        if (g.GetComponent<tk2dUIItem>() == null)
        {
            g.AddComponent<tk2dUIItem>();
        }
        if (ctrl.viewCamera == null)
        {
            ctrl.viewCamera = Part(g, "viewCamera").AddComponent<Camera>();
        }
        // The board is 5 / width of 2.655 units a cell, 13.3 units across whatever its size;
        // the camera shows 20 units of height, 13.3 across on the 640 x 960 screen.
        ctrl.viewCamera.orthographicSize = 10;
        ctrl.viewCamera.transform.localPosition = new Vector3(0, 0, -10);
        if (ctrl.parentItems == null)
        {
            ctrl.parentItems = Part(g, "parentItems");
        }
        if (ctrl.spot == null)
        {
            ctrl.spot = Part(g, "spot").AddComponent<tk2dSprite>();
        }
        if (ctrl.boardBg == null)
        {
            ctrl.boardBg = Part(g, "boardBg").AddComponent<ChangePlaySceneBG>();
        }
        // The background tints its sprite, which it looks up when it wakes.
        if (ctrl.boardBg.GetComponent<tk2dBaseSprite>() == null)
        {
            ctrl.boardBg.gameObject.AddComponent<tk2dSlicedSprite>();
        }

        PuzzleCtrl.Prefabs p = ctrl.prefabs;
        p.recycleCellNormal = Recycler(ctrl, Cell.eType.NORMAL.ToString(), () => MakeCell(Cell.eType.NORMAL));
        p.recycleCellBridge = Recycler(ctrl, Cell.eType.BRIDGE.ToString(), () => MakeCell(Cell.eType.BRIDGE));
        p.recycleCellBlock = Recycler(ctrl, Cell.eType.BLOCK.ToString(), () => MakeCell(Cell.eType.BLOCK));
        p.recycleCellBend = Recycler(ctrl, Cell.eType.BEND.ToString(), () => MakeCell(Cell.eType.BEND));
        p.recycleCellCross = Recycler(ctrl, Cell.eType.CROSS.ToString(), () => MakeCell(Cell.eType.CROSS));
        p.recycleHole = Recycler(ctrl, "Hole", () => MakeHole(false));
        p.recycleHoleDummy = Recycler(ctrl, "HoleDummy", () => MakeHole(true));
        p.recycleWindMill = Recycler(ctrl, "WindMill", MakeWindMill);
        p.recycleEdgeLine = Recycler(ctrl, "EdgeLine", MakeEdgeLine);
    }

    /// <summary>Presses the board at the first cell, moves through the others and releases, at
    /// the screen positions of the cells' centres.</summary>
    public static void Drag(PuzzleCtrl ctrl, params Point[] cells)
    {
        tk2dUIItem item = ctrl.GetComponent<tk2dUIItem>();
        item.Press(ScreenPosition(ctrl, cells[0]));
        for (int i = 1; i < cells.Length; i++)
        {
            item.Move(ScreenPosition(ctrl, cells[i]));
        }
        item.Release();
    }

    public static Vector2 ScreenPosition(PuzzleCtrl ctrl, Point cell)
    {
        Vector3 world = ctrl.parentItems.transform.TransformPoint(Coordinate.PuzzleToWorld(cell));
        return ctrl.viewCamera.WorldToScreenPoint(world);
    }

    static ObjectRecycler Recycler(PuzzleCtrl ctrl, string name, Func<GameObject> make)
    {
        if (!prefabs.TryGetValue(name, out GameObject prefab) || prefab == null)
        {
            prefab = prefabs[name] = make();
        }
        return new ObjectRecycler { prefab = prefab, parent = ctrl.transform };
    }

    /// <summary>A child by name. On a placeholder asset the lookup makes a missing child, itself
    /// an asset; elsewhere a new child is made.</summary>
    static GameObject Part(GameObject parent, string name)
    {
        Transform found = parent.transform.Find(name);
        if (found != null)
        {
            return found.gameObject;
        }
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        return g;
    }

    static T Sprite<T>(GameObject parent, string name, string spriteName) where T : tk2dBaseSprite
    {
        T sprite = Part(parent, name).AddComponent<T>();
        sprite.spriteName = spriteName;
        return sprite;
    }

    static GameObject MakeCell(Cell.eType type)
    {
        GameObject root = Engine.PlaceholderAsset("Cell" + type, null);
        Cell cell = root.AddComponent<Cell>();
        cell.type = type;
        GameObject board = Sprite<tk2dSlicedSprite>(root, "cellBg", "cell").gameObject;
        board.AddComponent<ChangePlaySceneBG>().zone = ChangePlaySceneBG.ZONE.CELL;
        if (type != Cell.eType.NORMAL)
        {
            Sprite<tk2dSprite>(root, "mark", type.ToString().ToLower());
        }
        cell.bg = Sprite<tk2dSlicedSprite>(root, "bg", "cell");
        cell.notFilledBg = Sprite<tk2dSlicedSprite>(root, "notFilledBg", "cell");
        cell.notFilledBg.gameObject.SetActive(false);
        cell.pathSprites = new tk2dSprite[4];
        string[] paths = { "L", "R", "U", "D" };
        for (int i = 0; i < 4; i++)
        {
            cell.pathSprites[i] = Sprite<tk2dSprite>(root, "path" + paths[i], "path_" + paths[i]);
        }
        cell.bendSprites = new tk2dSprite[4];
        string[] bends = { "LU", "LD", "RU", "RD" };
        for (int i = 0; i < 4; i++)
        {
            cell.bendSprites[i] = Sprite<tk2dSprite>(root, "bend" + bends[i], "bend_" + bends[i]);
        }
        return root;
    }

    static GameObject MakeHole(bool dummy)
    {
        GameObject root = Engine.PlaceholderAsset(dummy ? "HoleDummy" : "Hole", null);
        FlowHole hole = root.AddComponent<FlowHole>();
        hole.holeSprite = Sprite<tk2dSprite>(root, "hole", "hole");
        hole.labelSprite = Sprite<tk2dSprite>(root, "labelBg", "label");
        hole.bgMesh = Part(root, "bgMesh").AddComponent<PlaneMeshObject>();
        hole.textLabel = Part(root, "label").AddComponent<tk2dTextMesh>();
        if (dummy)
        {
            root.AddComponent<FlowHoleDummy>().flowHole = hole;
        }
        return root;
    }

    static GameObject MakeWindMill()
    {
        GameObject root = Engine.PlaceholderAsset("WindMill", null);
        WindMill mill = root.AddComponent<WindMill>();
        mill.listSprite = new List<tk2dSprite>();
        for (int i = 0; i < 4; i++)
        {
            mill.listSprite.Add(Sprite<tk2dSprite>(root, "slice" + i, "128circle_1piece"));
        }
        return root;
    }

    static GameObject MakeEdgeLine()
    {
        GameObject root = Engine.PlaceholderAsset("EdgeLine", null);
        root.AddComponent<tk2dSprite>().spriteName = "line";
        root.AddComponent<ChangePlaySceneBG>().zone = ChangePlaySceneBG.ZONE.LINE;
        return root;
    }
}
