/*
 * Runs a grid path-drawing puzzle: it builds the board from a Data.Level, turns pointer input into
 * paths between paired flow holes, and reports progress through its Action callbacks. LoadLevel
 * must run first, since it fills map, listCell and listHole, which every other method reads.
 * Pointer events pass from OnMouseButtonDown, OnMouseButtonDrag and OnMouseButtonRelease into
 * ProcessMouseDown, ProcessMouseDrag and ProcessMouseUp, which share startCell and currentPath
 * while a stroke is open. ProcessMouseUp commits the stroke to the start hole and stores a
 * snapshot in flowTracks. Hints and undo reuse the same three Process methods with simulated
 * cells. When PuzzleInfo.IsFlowLink is set, a stroke that reaches a hole hands over to that hole,
 * chaining the flows by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Expects a tk2dUIItem on the same GameObject; Awake fetches it as the input area.
/// </summary>
public class PuzzleCtrl : MonoBehaviour
{
    /// <summary>
    /// Seconds since the current hint animation began; Update adds to it only while isHint is set,
    /// and CoLinkFlowPath subtracts it so late frames are caught up.
    /// </summary>
    private float hintTime;
    private bool isHint;

    /// <summary>
    /// Raised from ProcessClear once every flow is connected; it gets the last touched cell when
    /// the fill is exactly 100 percent and null otherwise.
    /// </summary>
    public Action<Cell> onPuzzleClear;
    /// <summary>
    /// Raised at the end of every ProcessMouseUp, including simulated releases from hints and undo
    /// replay.
    /// </summary>
    public Action onChangedData;
    /// <summary>
    /// Raised by ProcessMouseDown when a stroke starts on a flow other than the last one, where
    /// switching to the pair of the last start does not count.
    /// </summary>
    public Action onChangedProgress;
    /// <summary>
    /// Raised by every ProcessMouseUp: true when the stroke broke a link, false otherwise.
    /// </summary>
    public Action<bool> onBrokenLink;
    /// <summary>
    /// Raised after each accepted drag step with the value of GetFillRate.
    /// </summary>
    public Action<int> onChangeFillRate;

    /// <summary>
    /// While true, the three input handlers ignore events and ProcessHint refuses to start;
    /// CoLinkFlowPath sets it while a hint draws. The Process methods themselves do not check it.
    /// </summary>
    public bool Lock { get; set; }

    /// <summary>
    /// Set only when a press starts a stroke and cleared on release; drag and release do nothing
    /// without it.
    /// </summary>
    bool isMouseDown = false;
    tk2dUIItem inputArea;
    /// <summary>
    /// Cell holding the hole of the flow being drawn; ProcessMouseUp resets it to null, so it is
    /// set only during an open stroke.
    /// </summary>
    Cell startCell = null;

    /// <summary>
    /// Start and end of the last connected flow in normal mode. A repeated stroke with the same
    /// start does not count as a move, and one with the same start and end does not report a broken
    /// link.
    /// </summary>
    Cell prevStartCell = null;
    Cell prevEndCell = null;

    [NonSerialized]
    private Data.Level levelTable = null;

    [NonSerialized]
    public int width;

    [NonSerialized]
    public int height;

    /// <summary>
    /// In normal mode one move per stroke on a flow other than the last; in link mode one per
    /// release on another hole.
    /// </summary>
    [NonSerialized]
    public int moveCount = 0;

    /// <summary>
    /// Indexed [x, y] and sized width by height in GenerateCell; reads go through GetCell, which
    /// returns null outside the board.
    /// </summary>
    [NonSerialized]
    public Cell[,] map;

    public Camera viewCamera;
    public GameObject parentItems;
    public tk2dSprite spot;
    public ChangePlaySceneBG boardBg;

    /// <summary>
    /// Size of the current confirm-clip cycle; ProcessMouseUp sets it to 7 or 8, and
    /// ProcessMouseDown uses it as a modulus for link-mode sounds.
    /// </summary>
    int clipConfirmsLength = 8;

    [Serializable]
    public class Prefabs
    {
        public ObjectRecycler recycleCellNormal;
        public ObjectRecycler recycleCellBridge;
        public ObjectRecycler recycleCellBlock;
        public ObjectRecycler recycleCellBend;
        public ObjectRecycler recycleCellCross;
        public ObjectRecycler recycleHole;
        public ObjectRecycler recycleHoleDummy;
        public ObjectRecycler recycleWindMill;
        public ObjectRecycler recycleEdgeLine;

        public void Init()
        {
            recycleCellNormal.Init();
            recycleHole.Init();
            recycleHoleDummy.Init();
            recycleWindMill.Init();
            recycleEdgeLine.Init();
        }
    }

    List<GameObject> listEdgeLine = new List<GameObject>();
    /// <summary>
    /// Every generated cell: special kinds first, normal cells after.
    /// </summary>
    List<Cell> listCell = new List<Cell>();
    /// <summary>
    /// Holes in creation order: the two ends of flow i sit at 2i and 2i+1, then the repeated
    /// endpoint in link mode, then any dummy holes. CalcFlowConnectedCount, RefreshLabel and
    /// RecalcFlowHoleAnimation index into this layout.
    /// </summary>
    List<FlowHole> listHole = new List<FlowHole>();
    List<WindMill> listWindMill = new List<WindMill>();
    /// <summary>
    /// Undo history: a copy of the start hole's stored path per release outside undo replay, which
    /// ProcessUndo uses to rebuild the board.
    /// </summary>
    readonly List<PuzzleData.Path> flowTracks = new List<PuzzleData.Path>();
    /// <summary>
    /// Cells of the stroke in progress, from the start cell to currentCell.
    /// </summary>
    PuzzleData.Path currentPath = new PuzzleData.Path();

    public Prefabs prefabs = new Prefabs();

    /// <summary>
    /// Write-only, and it does nothing until LoadLevel has set levelTable. In both cases each
    /// solution cell keeps the quarter-strength tint in cell.color.
    /// </summary>
    public bool solution
    {
        set
        {
            if (null == levelTable) return;

            foreach (Cell cell in listCell)
            {
                cell.color = Color.black;
            }

            // Cells of solution flows are tinted through their backgrounds at a quarter of the
            // flow's colour strength; when the value is false the backgrounds are cleared. Cells
            // outside any flow stay black.
            for (int index = 0; index < levelTable.flows.Length; index++)
            {
                byte[] connected = levelTable.flows[index];
                Color flowColor = Data.Const.FlowColors[index];

                // DeCompress expands the stored flow into the points of its cells; points with no
                // cell are skipped below.
                List<Point> listPoint = Data.LevelExtentions.DeCompress(levelTable, connected);
                foreach (Point point in listPoint)
                {
                    Cell cell = GetCell(point);
                    if (null == cell)
                        continue;

                    cell.color = flowColor;
                    cell.color.a = 0.25f;
                    cell.bg.color = cell.color;

                    if (!value)
                    {
                        cell.bg.color = Color.clear;
                    }
                }
            }
        }
    }

    /// <summary>
    /// End of the stroke in progress; the handlers treat null here as no open stroke.
    /// </summary>
    Cell currentCell
    {
        get { return currentPath.endCell; }
    }

    // Use this for initialization
    void Awake()
    {
        prefabs.Init();
        inputArea = GetComponent<tk2dUIItem>();
    }

    void OnEnable()
    {
        inputArea.OnDown += OnMouseButtonDown;
        inputArea.OnRelease += OnMouseButtonRelease;
        tk2dUIManager.Instance.OnInputUpdate += OnMouseButtonDrag;
    }

    void OnDisable()
    {
        inputArea.OnDown -= OnMouseButtonDown;
        inputArea.OnRelease -= OnMouseButtonRelease;
        // Unsubscribing from the UI manager's input update goes through Instance only when
        // Instance__NoCreate reports a manager.
        if ( null != tk2dUIManager.Instance__NoCreate)
        {
            tk2dUIManager.Instance.OnInputUpdate -= OnMouseButtonDrag;
        }
    }

    /// <summary>
    /// Must run before any input, hint or undo call, since it sets levelTable and rebuilds map,
    /// listCell and listHole.
    /// </summary>
    public void LoadLevel(Data.Level table)
    {
        levelTable = table;

        // The mode flag lives in PuzzleInfo and is read by the generators below, so it is set
        // first.
        PuzzleInfo.IsFlowLink = Data.LevelExtentions.IsFlowLink(levelTable);

        // fillRate becomes the level's fill count; CalcPipeRatePercent and GetFillRate divide by
        // it.
        levelTable.fillRate = Data.LevelExtentions.GetFillCount(levelTable);

        StopPointingAnimation();
        spot.gameObject.SetActive(true);
        // The spot stays active but hidden until a stroke starts.
        spot.renderer.enabled = false;

        width = table.width;
        height = table.height;
        Coordinate.width = width;
        Coordinate.height = height;

        // Fits the board into 5 units: width 5 gives scale 1, width 10 gives 0.5. GetLocalPosition
        // multiplies by width / 5 to undo this.
        parentItems.transform.localScale = Vector3.one * 5 / width;

        // Stroke state is dropped so nothing refers to cells of the previous level.
        currentPath.Clear();
        flowTracks.Clear();
        prevStartCell = null;
        prevEndCell = null;
        startCell = null;

        // Order matters: holes find their cells through map, and GenerateDummyPoint reads the hole
        // list each cell got in GenerateHole.
        GenerateEdge();
        GenerateCell();
        GenerateHole();
        GenerateWindMill();
        GenerateDummyPoint();

        moveCount = 0;

        if (PuzzleInfo.IsFlowLink)
        {
            // With no stroke open, the hole at listHole[0], the first hole of flow 0, starts
            // animating.
            RecalcFlowHoleAnimation();
        }
    }

    /// <summary>
    /// Takes a position from GetLocalPosition, divides out this object's world scale and maps it to
    /// grid coordinates; off-board points give null.
    /// </summary>
    public Cell GetCell(Vector3 localPosition)
    {
        Cell cell = null;
        Vector3 lossyScale = transform.lossyScale;
        localPosition.x = localPosition.x / lossyScale.x;
        localPosition.y = localPosition.y / lossyScale.y;
        localPosition.z = localPosition.z / lossyScale.z;

        Point point = Coordinate.WorldToPuzzle( localPosition );
        if (Coordinate.Contains(point))
        {
            cell = GetCell(point);
        }

        return cell;
    }

    /// <summary>
    /// One windmill per multi-hole cell in normal mode, none in link mode.
    /// </summary>
    public int GetBranchCount()
    {
        return listWindMill.Count;
    }

    void OnMouseButtonDown()
    {
        if (Lock)
            return;

        if (!viewCamera.enabled)
            return;

        Vector3 screenPos = inputArea.Touch.position;

        // A miss or a refused start returns before isMouseDown is set, so the drag and release
        // that follow are ignored.
        Cell cell = GetCell(GetLocalPosition(screenPos));
        if (null == cell)
            return;

        if (false == ProcessMouseDown(cell))
            return;

        Vector3 pos = viewCamera.ScreenToWorldPoint(screenPos);
        // The spot is kept at z = -10, as in OnMouseButtonDrag and ProcessMouseUp.
        pos.z = -10;
        spot.transform.position = pos;

        isMouseDown = true;
    }

    void OnMouseButtonDrag()
    {
        if (Lock)
            return;

        if (null == currentCell)
            return;

        if (!isMouseDown)
            return;
        
        if (!viewCamera.enabled)
            return;

        var screenPos = inputArea.Touch.position;

        Vector3 mousePosition = viewCamera.ScreenToWorldPoint(screenPos);
        mousePosition.z = -10;
        spot.transform.position = mousePosition;

        Cell cell = GetCell(GetLocalPosition(screenPos));
        if (null == cell || null == currentCell)
            return;

        // At most 10 cells per update, each a neighbour of the current end, so a fast drag still
        // builds a path of adjacent cells. The loop stops when the end reaches the cell under the
        // pointer, leaves the board or a step is refused.
        for (int i = 0; i < 10; i++)
        {
            Cell nextCell = cell;

            if (cell == currentCell)
            {
                break;
            }

            // delta is the pointer's world offset from the end cell; ties go to the vertical axis:
            // (1.5, -1.5) steps down, (1.6, -1.5) steps right.
            Vector3 delta = mousePosition - currentCell.transform.position;
            // When the offset is exactly one unit along one axis, nextCell stays the cell under
            // the pointer.
            if (delta.x == 0 && Mathf.Abs(delta.y) == 1 ||
                delta.y == 0 && Mathf.Abs(delta.x) == 1)
            {
            }
            else
            {
                if (delta.y > 0 && Mathf.Abs(delta.x) <= delta.y)
                {
                    nextCell = GetCell(currentCell.x, currentCell.y + 1);
                }
                else if (delta.y < 0 && Mathf.Abs(delta.x) <= -delta.y)
                {
                    nextCell = GetCell(currentCell.x, currentCell.y - 1);
                }
                else if (delta.x > 0 && Mathf.Abs(delta.y) <= delta.x)
                {
                    nextCell = GetCell(currentCell.x + 1, currentCell.y);
                }
                else
                {
                    nextCell = GetCell(currentCell.x - 1, currentCell.y);
                }
            }

            if (null == nextCell)
                break;

            if (!ProcessMouseDrag(nextCell))
                break;
        }
    }

    void OnMouseButtonRelease()
    {
        if (Lock)
            return;

        if (!isMouseDown)
            return;

        if (!viewCamera.enabled)
            return;

        // The cell under the pointer may be null; ProcessMouseUp uses it only for link-mode move
        // counting.
        Vector3 screenPos = inputArea.Touch.position;
        Cell cell = GetCell(GetLocalPosition(screenPos));

        ProcessMouseUp(cell);
        isMouseDown = false;
    }

    /// <summary>
    /// Starts a stroke at cell and returns false if it cannot. A tap on a hole starts its flow; a
    /// tap on a cell of a stored path resumes that flow from the tapped cell.
    /// </summary>
    bool ProcessMouseDown(Cell cell)
    {
        // In link mode a hole no path has reached can only start a stroke if it belongs to flow 0;
        // later flows are entered by drawing into them.
        if (PuzzleInfo.IsFlowLink 
            && null != cell.flowHole && null == cell.startHole
            && cell.flowHole.flowIndex != 0)
        {
            return false;
        }
        // A cell's own hole takes precedence over the hole of a path through it.
        FlowHole hole = null;
        if (null == cell.flowHole)
        {
            hole = cell.startHole;
        }
        else
        {
            hole = cell.flowHole;
        }

        if (null == hole)
            return false;

        startCell = hole.cell;

        if (null == prevStartCell || (prevStartCell != startCell) && !prevStartCell.IsPair(startCell))
        {
            if (null != onChangedProgress)
            {
                onChangedProgress();
            }
           
        }

        currentPath.Clear();

        // Drawing from one end wipes the path stored on the other end, so each flow keeps a single
        // path.
        if (hole.pairHole != null)
        {
            hole.pairHole.PathCutOff();
        }

        // The stored path is cut at the tapped cell and moved into currentPath, so the drag
        // resumes from there; a cell not on the path refuses the press.
        if (hole.path.Count > 0)
        {
            int index = hole.path.IndexOf(cell);
            if (index < 0)
                return false;

            hole.PathCutOff(index);
            hole.path.InvalidateBackground(false, 0);
            currentPath.AddRange(hole.path);

            hole.path.Trim(0, hole);
        }

        currentPath.Add(cell);
        currentPath.InvalidatePath();

        StopPointingAnimation();
        // During a hint, Lock is already set, so the spot stays hidden while the hint draws.
        if (!Lock)
        {
            spot.renderer.enabled = true;
        }

        Color color = startCell.flowHole.color;
        // The spot takes the start hole's colour at 30 percent opacity.
        color.a = 0.3f;
        spot.color = color;
        if (DataContainer<Data.Root>.Data.options.record.blink && hole.pairHole != null)
        {
            hole.pairHole.cell.Highlight();
        }

        if (PuzzleInfo.IsFlowLink)
        {
            RecalcFlowHoleAnimation();
            if (null != startCell.flowHole)
            { 
                // Start sounds cycle by flow index: flow 9 with 8 clips plays clip 1.
                Sound.Play(SoundManager.Instance.clips[startCell.flowHole.flowIndex % clipConfirmsLength ].name);
            }
        }

        return true;
    }

    /// <summary>
    /// Tries to extend the stroke by one cell and returns whether it did; false stops the drag
    /// loop, the hint animation and the undo replay steps.
    /// </summary>
    bool ProcessMouseDrag(Cell cell)
    {
        if (null == currentCell)
            return false;

        // A hole cell can only be entered if it is this flow's start or its pair.
        if (null != cell.flowHole)
        {
            if (cell != startCell && !cell.IsPair(startCell))
            {
                return false;
            }
        }

        if (PuzzleInfo.IsFlowLink)
        {
            if (cell.startHole != null
                && cell.startHole != startCell.flowHole)
            {        
                // If nothing has been drawn yet and the cell belongs to the flow just before this
                // one, the stroke switches back to that flow: a release without the clear check,
                // then a new press on the cell.
                if (currentCell == startCell 
                    && startCell.flowHole.flowIndex - cell.startHole.flowIndex == 1)
                {
                    ProcessMouseUp(cell, false);
                    ProcessMouseDown(cell);
                    RecalcFlowHoleAnimation();
                    return true;
                }

                // Normal cells on another flow's path block the stroke; other cell kinds go on to
                // the checks below.
                if (cell != startCell
                 && cell.type == Cell.eType.NORMAL)
                {
                    return false;
                }
            }

            // A start hole without a pair cannot be extended in link mode.
            if (null == startCell.flowHole.pairHole)
                return false;
        }

        // Revisiting a cell already on the stroke shortens it back to that cell instead of
        // extending it.
        int index = currentPath.IndexOf(cell);

        if (index >= 0)
        {
            //must => InvalidatePath -> InvalidateRelativePath -> Trim
            //and change order 
            currentPath.InvalidatePath(false, index);
            currentPath.InvalidateRelativePath(true, index);
            currentPath.Trim(index);
        }
        else
        {
            // IsMoveableNextCell decides whether a new cell can follow the current end.
            if (false == currentPath.IsMoveableNextCell(cell))
                return false;

            //target hole && pair
            if (null != startCell && null != currentCell.flowHole &&
                startCell.IsPair(currentCell))
                return false;
        }

        currentPath.Add(cell);
        currentPath.InvalidateRelativePath();
        currentPath.InvalidatePath();

        // Reaching any hole in link mode ends this flow and starts a new stroke from that hole, so
        // one drag can chain flows.
        if (PuzzleInfo.IsFlowLink)
        {
            if (null != cell.flowHole)
            {
                ProcessMouseUp(cell, false);
                ProcessMouseDown(cell);

                RecalcFlowHoleAnimation();
            }
        }

        if (null != onChangeFillRate)
        {
            onChangeFillRate(GetFillRate());
        }
        return true;
    }

    /// <summary>
    /// Commits the stroke and resets its state. isRealTouch false skips the clear check and spot
    /// move; isUndo true skips the snapshot, the confirm sound, the normal-mode move count and the
    /// clear check.
    /// </summary>
    void ProcessMouseUp(Cell cell, bool isRealTouch = true, bool isUndo = false)
    {
        if (null == currentCell)
            return;

        if (null == startCell)
            return;

        // In normal mode a stroke from a multi-hole start that ended on its pair is reversed
        // first, so the path is stored under the hole it ended on.
        if (!PuzzleInfo.IsFlowLink && ProcessReverseCurrentPath())
        {
            currentPath.InvalidatePath();
        }

        bool isBrokenLinked = false;
        // Paths affected by the stroke are cut here, with isBrokenLinked reporting whether a link
        // broke.
        currentPath.RelativePathCutOff(ref isBrokenLinked);

        if (prevStartCell == startCell && prevEndCell == currentPath.endCell)
        {
            isBrokenLinked = false;
        }

        // A one-cell stroke, a bare tap, adds nothing to the stored path.
        if (currentPath.Count > 1)
        {
            startCell.flowHole.path.AddRange(currentPath);
        }

        if (!isUndo)
        {
            // The snapshot copies the hole's whole stored path, so undo can replay it cell by
            // cell.
            PuzzleData.Path snapshot = new PuzzleData.Path();
            snapshot.AddRange(startCell.flowHole.path);
            if (null != snapshot)
            {
                flowTracks.Add(snapshot);
            }
        }

        // Each path cell records the hole that owns it; ProcessMouseDown uses this to resume a
        // flow from any of its cells.
        foreach (Cell pathCell in startCell.flowHole.path)
        {
            pathCell.startHole = startCell.flowHole;
        }

        startCell.flowHole.path.InvalidateBackground(true, 0);
        startCell.flowHole.path.InvalidatePath();

        // Outside link mode a confirm clip plays only for a connected stroke that moved; a broken
        // link plays its own sound instead.
        if (startCell.IsConnected(currentCell))
        {
            if (!PuzzleInfo.IsFlowLink)
            {
                if (startCell != currentCell)
                {
                    int addIndex = 0;
                    int currIndex = 0;
                    // This picks a confirm clip from the number of connected flows minus one. With
                    // fewer than 14 it cycles through 8 clips, otherwise 7, and odd cycles run
                    // backward. For example, with 7 clips and connectedIndex=9, addIndex=1 gives
                    // currIndex = 7-2-2 = 3. The result is clamped to 0..length-1.
                    int connectedIndex = CalcFlowCount() - 1;
                    clipConfirmsLength = (connectedIndex < 14) ? 8 : 7;

                    addIndex = connectedIndex / clipConfirmsLength;
                    if ((addIndex % 2) == 0)
                    {
                        currIndex = connectedIndex % clipConfirmsLength;
                    }
                    else
                    {
                        currIndex = clipConfirmsLength - 2 - (connectedIndex % clipConfirmsLength);
                    }

                    if(currIndex > clipConfirmsLength - 1)
                    {
                        currIndex = clipConfirmsLength - 1;
                    }

                    if (currIndex < 0)
                    {
                        currIndex = 0;
                    }

                    if (!isUndo)
                    {
                        Sound.Play(SoundManager.Instance.clips[currIndex].name);
                    }
                }
            }
        }
        else if (isBrokenLinked)
        {
            Sound.Play("sfx4-link");
        }

        if (isBrokenLinked)
        {
            if (null != onBrokenLink)
            {
                onBrokenLink(true);
            }
        }
        else
        {
            if (null != onBrokenLink)
            {
                onBrokenLink(false);
            }
        }

        if (PuzzleInfo.IsFlowLink)
        {
            // Link mode counts a release on a hole other than the start.
            if (cell != null && cell.flowHole != null 
                && cell != startCell)
            {
                ++moveCount;
            }
        }
        else
        {
            // Normal mode counts a stroke on a flow other than the last one or its pair.
            if (null == prevStartCell || (prevStartCell != startCell) && !prevStartCell.IsPair(startCell))
            {
                if (!isUndo)
                {
                    ++moveCount;
                }

                prevStartCell = startCell;
            }

            // A connected flow becomes the reference for skipping repeated broken-link reports.
            if (startCell != currentPath.endCell && startCell.IsConnected(currentPath.endCell))
            {
                prevStartCell = startCell;
                prevEndCell = currentPath.endCell;
            }
        }

        if (null != onChangedData)
        {
            onChangedData();
        }

        // Only real releases check for a clear and park the spot on the path's end.
        if (isRealTouch)
        {
            if (!isUndo)
            {
                ProcessClear(currentCell);
            }

            if (null != currentPath.endCell)
            {
                spot.transform.position = currentPath.endCell.transform.position;
            }
        }

        // The spot is hidden and, in link mode only, starts blinking at its final position.
        spot.renderer.enabled = false;

        Vector3 moveBack = spot.transform.localPosition;
        moveBack.z = -10;
        spot.transform.localPosition = moveBack;

        StartPointingAnimation();

        // With currentPath and startCell cleared, currentCell reads as no open stroke.
        currentPath.Clear();
        startCell = null;
    }

    /// <summary>
    /// Returns null outside 0..width-1 and 0..height-1, so lookups past the border give null
    /// instead of an index error.
    /// </summary>
    Cell GetCell(int x, int y)
    {
        if (x < 0 || x >= width)
        {
            return null;
        }
        if (y < 0 || y >= height)
        {
            return null;
        }

        return map[x, y];
    }

    Cell GetCell(Point point)
    {
        return GetCell(point.x, point.y);
    }

    /// <summary>
    /// Writes outside the board are ignored.
    /// </summary>
    void SetCell(int x, int y, Cell cell)
    {
        if (x < 0 || x >= width)
        {
            return;
        }
        if (y < 0 || y >= height)
        {
            return;
        }

        map[x, y] = cell;
    }

    void SetCell(Point point, Cell cell)
    {
        SetCell(point.x, point.y, cell);
    }

    /// <summary>
    /// Takes an edge line from its recycler, places it one unit along z from localPosition and
    /// turns it 90 degrees when vertical.
    /// </summary>
    void _GenerateEdge(Vector3 localPosition, bool isVertical)
    {
        GameObject obj = prefabs.recycleEdgeLine.nextFree;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = localPosition + Vector3.forward;
        obj.transform.localEulerAngles = new Vector3(0, 0, isVertical ? 90 : 0);

        PlaneMeshObject edge = obj.GetComponent<PlaneMeshObject>();
        if (null != edge)
        {
            edge.color = PuzzleInfo.EdgeColor;
        }

        listEdgeLine.Add(obj);
    }

    /// <summary>
    /// Draws width + 1 vertical and height + 1 horizontal lines on the cell borders, at half-cell
    /// offsets: for width 5 the vertical lines sit at puzzle x -0.5 to 4.5. Positions are scaled by
    /// 5 / width to match LoadLevel's board scale.
    /// </summary>
    void GenerateEdge()
    {
        prefabs.recycleEdgeLine.freeAll();
        listEdgeLine.Clear();

        for (int x = 0; x <= width; ++x)
        {
            Vector3 localPosition = Coordinate.PuzzleToWorld(x - 0.5f, height / 2.0f - 0.5f);
            localPosition *= (5f / width);

            _GenerateEdge(localPosition, true);
        }

        for (int y = 0; y <= height; ++y)
        {
            Vector3 localPosition = Coordinate.PuzzleToWorld(width / 2.0f - 0.5f, y - 0.5f);
            localPosition *= (5f / width);

            _GenerateEdge(localPosition, false);
        }
    }

    void _GenerateCell(GameObject obj, Point point)
    {
        Cell cell = obj.GetComponent<Cell>();
        cell.Init();

        listCell.Add(cell);

        cell.transform.parent = parentItems.transform;
        cell.SetData(width, height, point);

        Vector3 localPosition = Coordinate.PuzzleToWorld(point);
        cell.transform.localPosition = localPosition;
        cell.transform.localScale = Vector3.one;

        SetCell(point, cell);
    }

    /// <summary>
    /// Earlier cells are hidden, then special cells claim their points in map first; every position
    /// still empty afterwards gets a normal cell.
    /// </summary>
    void GenerateCell()
    {
        for (int index = 0; index < listCell.Count; index++)
        {
            listCell[index].gameObject.SetActive(false);
        }
        listCell.Clear();

        map = new Cell[width, height];

        List<Point> listPoint;

        listPoint = Data.LevelExtentions.ToListPoint(levelTable, levelTable.bridge);
        for (int index = 0; index < listPoint.Count; index++)
        {
            GameObject obj = prefabs.recycleCellBridge.nextFree;
            _GenerateCell(obj, listPoint[index]);
        }

        listPoint = Data.LevelExtentions.ToListPoint(levelTable, levelTable.block);
        for (int index = 0; index < listPoint.Count; index++)
        {
            GameObject obj = prefabs.recycleCellBlock.nextFree;
            _GenerateCell(obj, listPoint[index]);
        }

        listPoint = Data.LevelExtentions.ToListPoint(levelTable, levelTable.bend);
        for (int index = 0; index < listPoint.Count; index++)
        {
            GameObject obj = prefabs.recycleCellBend.nextFree;
            _GenerateCell(obj, listPoint[index]);
        }

        listPoint = Data.LevelExtentions.ToListPoint(levelTable, levelTable.cross);
        for (int index = 0; index < listPoint.Count; index++)
        {
            GameObject obj = prefabs.recycleCellCross.nextFree;
            _GenerateCell(obj, listPoint[index]);
        }

        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                Cell cell = GetCell(x, y);
                if (null != cell)
                    continue;

                GameObject obj = prefabs.recycleCellNormal.nextFree;
                _GenerateCell(obj, new Point(x, y));

            }
        }
    }

    /// <summary>
    /// Each flow gives two holes, read in pair order; flowIndex is index / 2. lastFlowHole
    /// alternates between null and the first hole of a pair, so the second hole is handed its
    /// partner.
    /// </summary>
    void GenerateHole()
    {
        for (int index = 0; index < listHole.Count; index++)
        {
            listHole[index].gameObject.SetActive(false);
        }
        listHole.Clear();

        List<Point> listPoint = new List<Point>();

        Point lastPoint = Point.Empty;

        foreach (byte[] node in levelTable.flows)
        {
            Point point0;
            Point point1;
            Data.LevelExtentions.GetPairPoints(levelTable, node, out point0, out point1);

            listPoint.Add(point0);
            listPoint.Add(point1);

            lastPoint = point1;
        }

        // Link mode adds one more hole on the last flow's second endpoint; with 3 flows it is
        // index 6, so it gets flowIndex 3 and null as partner.
        if( PuzzleInfo.IsFlowLink)
        {
            listPoint.Add(lastPoint);
        }

        FlowHole lastFlowHole = null;

        for (int index = 0; index < listPoint.Count; index++)
        {
            Point point = listPoint[index];
            Cell cell = GetCell(point);

            if (null == cell)
                continue;

            GameObject obj = prefabs.recycleHole.nextFree;
            FlowHole flowHole = obj.GetComponent<FlowHole>();
            flowHole.Init();

            listHole.Add(flowHole);

            flowHole.transform.parent = parentItems.transform;
            cell.listFlowHole.Insert(0, flowHole);

            int flowIndex = index / 2;
            flowHole.SetData(cell, flowIndex, levelTable.flows.Length, lastFlowHole);
            flowHole.SetLabel(flowIndex, DataContainer<Data.Root>.Data.options.record.label);
            lastFlowHole = (lastFlowHole == null) ? flowHole : null;
        }
    }

    /// <summary>
    /// Normal mode only: a windmill goes over each multi-hole cell, 3 units toward -z and scaled
    /// 1.2.
    /// </summary>
    void GenerateWindMill()
    {
        for (int index = 0; index < listWindMill.Count; index++)
        {
            listWindMill[index].gameObject.SetActive(false);
        }
        listWindMill.Clear();

        if (PuzzleInfo.IsFlowLink)
            return;

        for (int index = 0; index < listCell.Count; index++)
        {
            Cell cell = listCell[index];

            if (false == cell.isMultiHole)
                continue;

            GameObject obj = prefabs.recycleWindMill.nextFree;
            WindMill item = obj.GetComponent<WindMill>();
            item.Init();

            listWindMill.Add(item);

            item.transform.parent = parentItems.transform;
            item.transform.position = cell.transform.position + Vector3.back * 3;

            if (cell.isMultiHole)
            {
                item.transform.localScale = Vector3.one * 1.2f;
                item.SetData(cell);
            }
            else
            {
                if (cell.flowHole.pairHole.cell.isMultiHole)
                {
                    item.transform.localScale = Vector3.one * 0.3f;
                    item.SetData(cell.flowHole.pairHole.cell);
                }
            }
        }
    }

    /// <summary>
    /// Normal mode only: each multi-hole cell gets an extra dummy hole with the last flow colour
    /// and a running number from 1.
    /// </summary>
    void GenerateDummyPoint()
    {
        if (PuzzleInfo.IsFlowLink)
            return;

        int dummyCount = 0;
        for (int index = 0; index < listCell.Count; index++)
        {
            Cell cell = listCell[index];

            if (false == cell.isMultiHole)
                continue;

            GameObject obj = prefabs.recycleHoleDummy.nextFree;
            FlowHole flowHole = obj.GetComponent<FlowHole>();
            flowHole.Init();

            // Dummy holes are appended to listHole after all the real pairs. Code that walks
            // listHole, such as CalcPipeRatePercent and the hole animation loop, also sees them.
            listHole.Add(flowHole);

            flowHole.transform.parent = parentItems.transform;
            int flowIndex = Data.Const.FlowColors.Length - 1;
            ++dummyCount;
            flowHole.SetData(cell, flowIndex, levelTable.flows.Length, null, dummyCount);

            // The dummy's label lists the flow indices of the pairs of the holes already on the
            // cell, collected before the dummy joins that list.
            List<int> listPairHoleIndex = new List<int>();

            foreach (FlowHole hole in cell.listFlowHole)
            {
                listPairHoleIndex.Add(hole.pairHole.flowIndex);
            }

            cell.listFlowHole.Insert(0, flowHole);

            flowHole.SetLabel(listPairHoleIndex, DataContainer<Data.Root>.Data.options.record.label);

            flowHole.name = "hole_dummy_" + cell.name;
        }
    }

    /// <summary>
    /// Screen position to board space: world point relative to parentItems, times width / 5 to undo
    /// LoadLevel's scale.
    /// </summary>
    public Vector3 GetLocalPosition(Vector3 inputPosition)
    {
        return (viewCamera.ScreenToWorldPoint(inputPosition) - parentItems.transform.position) * width / 5;
    }

    /// <summary>
    /// Link mode only: toggles the spot every 0.25 s, restarting any earlier blinking.
    /// </summary>
    void StartPointingAnimation()
    {
        if (!PuzzleInfo.IsFlowLink)
            return;

        CancelInvoke("BlinkPointing");
        InvokeRepeating("BlinkPointing", 0, 0.25f);
    }

    void StopPointingAnimation()
    {
        CancelInvoke("BlinkPointing");
        spot.renderer.enabled = false;
    }

    void BlinkPointing()
    {
        spot.renderer.enabled = spot.renderer.enabled ? false : true;
    }

    /// <summary>
    /// Stops every hole animation and starts listHole[(flowIndex + 1) * 2], the first hole of the
    /// next flow, or index 0 with no stroke. For flowIndex 1 that is index 4; for the last of 3
    /// flows it is index 6, the repeated endpoint of link mode.
    /// </summary>
    void RecalcFlowHoleAnimation()
    {
        foreach (FlowHole hole in listHole)
        {
            hole.StopAnimation();
        }

        int index = 0;
        if (null != currentPath.startCell && null != currentPath.startCell.flowHole)
        {
            index = (currentPath.startCell.flowHole.flowIndex + 1) * 2;
        }

        if (listHole.Count > index)
        {
            listHole[index].StartAnimation();
        }
    }

    /// <summary>
    /// Returns true after reversing the stroke and moving startCell to its last cell; this happens
    /// only when the start is multi-hole and the end is its pair hole.
    /// </summary>
    bool ProcessReverseCurrentPath()
    {
        if (null == currentCell)
            return false;

        Cell last = currentCell;

        if (startCell.isMultiHole && null != last.flowHole && last.IsPair(startCell))
        {
            currentPath.Reverse();
            startCell = last;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Element-by-element comparison; lists of different length are unequal.
    /// </summary>
    bool IsEqual(List<Point> list1, List<Point> list2)
    {
        if (list1.Count != list2.Count)
            return false;


        for (int index = 0; index < list1.Count; index++)
        {
            if (list1[index] != list2[index])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Tests whether the path stored on startCell's hole matches the solution flow for these two
    /// ends: the path is turned to begin at the solution's first point, compressed and compared
    /// point by point.
    /// </summary>
    bool IsSolutionPath(Cell startCell, Cell lastCell)
    {
        if (null == startCell.flowHole || null == lastCell.listFlowHole)
            return false;

        if (false == lastCell.IsPair(startCell))
            return false;

        if (null == Data.LevelExtentions.GetFlow(levelTable, startCell.point, lastCell.point))
            return false;

        List<Point> answerList = Data.LevelExtentions.ToListPoint(levelTable, Data.LevelExtentions.GetFlow(levelTable, startCell.point, lastCell.point));
        if (answerList.Count <= 0)
            return false;

        List<Point> listPoint = startCell.flowHole.path.ToListPoint();

        if (startCell.point != answerList[0])
        {
            listPoint.Reverse();
        }

        return IsEqual(answerList, Data.LevelExtentions.Compress(levelTable, listPoint));
    }

    /// <summary>
    /// Does nothing until every flow is connected; then a fill below 100 percent plays an alert and
    /// reports null, and exactly 100 plays the clear sound and reports lastCell.
    /// </summary>
    void ProcessClear(Cell lastCell)
    {
        if (levelTable.flows.Length != CalcFlowConnectedCount())
            return;

        float pipeRatePercent = CalcPipeRatePercent();

        if (pipeRatePercent < 100f)
        {
            lastCell = null;
            Sound.Play("sfx5-alert1", 0.5f);
        }

        if (pipeRatePercent == 100f)
        {
            Sound.Play("sfx1-clear2");
        }

        if (pipeRatePercent > 100f)
        {
            Debug.LogWarning("Overflow FillRate!!! " + pipeRatePercent);
        }

        if (null != onPuzzleClear)
        {
            onPuzzleClear(lastCell);
        }
    }

    /// <summary>
    /// Picks one unsolved flow and draws it with CoLinkFlowPath; returns false when locked or when
    /// every flow matches the solution. The longest stored flow wins, ties going to the longer
    /// path: two 6-entry flows with path lengths 4 and 7 pick the second.
    /// </summary>
    public bool ProcessHint(bool editAni = false)
    {
        if (Lock)
            return false;

        List<Point> selectedFlowPoint = null;
        int targetPipe = 0;
        int flowSize = 0;

        for (int index = 0; index < levelTable.flows.Length; index++)
        {
            List<Point> pointList = Data.LevelExtentions.ToListPoint(levelTable, levelTable.flows[index]);

            Point startPoint = pointList[0];
            Point endPoint = pointList[pointList.Count - 1];

            //bridge cell Check(CheckIsZeroPath)
            Cell startCell = GetCell(startPoint);
            Cell endCell = GetCell(endPoint);
            if (null == startCell || null == endCell)
                continue;

            // A flow drawn in either direction counts as solved.
            if (IsSolutionPath(startCell, endCell) || IsSolutionPath(endCell, startCell))
                continue;

            int pipeCount = PathLength(pointList);

            // pointCount is the length of the stored byte array, not of the decoded point list.
            int pointCount = levelTable.flows[index].Length;
            if (flowSize < pointCount)
            {
                selectedFlowPoint = pointList;
                targetPipe = pipeCount;
                flowSize = pointCount;
            }
            else if (flowSize == pointCount)
            {
                if (targetPipe < pipeCount)
                {
                    selectedFlowPoint = pointList;
                    targetPipe = pipeCount;
                    flowSize = pointCount;
                }
            }
        }

        if (null != selectedFlowPoint)
        {
            StopPointingAnimation();
            StartCoroutine(CoLinkFlowPath(selectedFlowPoint, editAni));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Drops the newest snapshot, erases that flow's path and replays the older snapshots in order
    /// through press, drag and release with isUndo set, so nothing new is recorded and no confirm
    /// sound plays.
    /// </summary>
    public void ProcessUndo()
    {
        if (flowTracks.Count <= 0)
            return;

        // A tap on a hole pushes an empty snapshot: there is no path to cut, only the rest to
        // replay, which draws the tapped flow again.
        if (null != flowTracks[flowTracks.Count - 1].startCell)
        {
            FlowHole flow = flowTracks[flowTracks.Count - 1].startCell.flowHole;

            flow.PathCutOff();
            flow.path.InvalidateBackground(false, 0);
            currentPath.AddRange(flow.path);
            flow.path.Trim(0, flow);
        }
        flowTracks.RemoveAt(flowTracks.Count - 1);

        for (int i = 0; i < flowTracks.Count; i++)
        {
            List<Point> pointList = flowTracks[i].ToListPoint();
            if (pointList.Count > 0)
            {
                Point startPoint = pointList[0];
                Point endPoint = startPoint;

                ProcessMouseDown(GetCell(startPoint));

                for (int j = 1; j < pointList.Count; j++)
                {
                    endPoint = pointList[j];
                    Point lastPoint = Point.Empty;

                    // Points are walked one cell at a time, X before Y, in case consecutive points
                    // are not adjacent.
                    while (startPoint != endPoint)
                    {
                        lastPoint = startPoint;

                        if (startPoint.X < endPoint.X)
                        {
                            ++startPoint.X;
                        }
                        else if (startPoint.X > endPoint.X)
                        {
                            --startPoint.X;
                        }
                        else if (startPoint.Y < endPoint.Y)
                        {
                            ++startPoint.Y;
                        }
                        else if (startPoint.Y > endPoint.Y)
                        {
                            --startPoint.Y;
                        }

                        ProcessMouseDrag(GetCell(startPoint));
                    }
                }

                ProcessMouseUp(GetCell(endPoint), true, true);
            }
        }
    }

    /// <summary>
    /// Sums the Manhattan distance between consecutive points: (0,0), (3,0), (3,2) gives 5. Empty
    /// or single-point lists give 0.
    /// </summary>
    int PathLength(List<Point> listPoint)
    {
        int length = 0;

        if (listPoint.Count > 0)
        {
            for (int index = 1; index < listPoint.Count; index++)
            {
                length += Mathf.Abs(listPoint[index - 1].x - listPoint[index].x) + Mathf.Abs(listPoint[index - 1].y - listPoint[index].y);
            }
        }

        return length;
    }

    void Update()
    {
        if (isHint)
        {
            hintTime += Time.deltaTime;;
        }
    }

    /// <summary>
    /// Draws a hint as a simulated stroke: press at the first point, one drag per cell, release at
    /// the end, with input locked. Steps are paced to take about 0.2 s in all, measured against
    /// hintTime.
    /// </summary>
    IEnumerator CoLinkFlowPath(List<Point> listPoint, bool editAni = false)
    {
        isHint = true;
        hintTime = 0f;

        int pathLength = PathLength(listPoint);

        if (pathLength > 0)
        {
            Lock = true;

            Point startPoint = listPoint[0];
            Point endPoint = startPoint;
            // With pathLength 4, waitTime is 0.04 s; after the first step count is 2, so it waits
            // until 0.08 s since the start, or not at all if that time has passed.
            float waitTime = 0.2f / (pathLength + 1);

            ProcessMouseDown(GetCell(startPoint));

            for (int index = 1, count = 1; index < listPoint.Count; index++)
            {
                endPoint = listPoint[index];

                Point lastPoint = Point.Empty;

                while (startPoint != endPoint)
                {
                    lastPoint = startPoint;

                    if (startPoint.X < endPoint.X)
                    {
                        ++startPoint.X;
                    }
                    else if (startPoint.X > endPoint.X)
                    {
                        --startPoint.X;
                    }
                    else if (startPoint.Y < endPoint.Y)
                    {
                        ++startPoint.Y;
                    }
                    else if (startPoint.Y > endPoint.Y)
                    {
                        --startPoint.Y;
                    }

                    // If a step is refused, the stroke is released at the last accepted point and
                    // input is unlocked.
                    if (!ProcessMouseDrag(GetCell(startPoint)))
                    {
                        ProcessMouseUp(GetCell(lastPoint), true, false);
                        Lock = false;
                        yield break;
                    }

                    count++;
                    float wait = waitTime * count - hintTime;
                    // editAni draws the whole path without waiting.
                    if (!editAni && wait > 0)
                    {
                        yield return new WaitForSeconds(wait);
                    }
                }

            }
            // Lock is cleared before the final release, which also runs the clear check.
            Lock = false;
            ProcessMouseUp(GetCell(endPoint), true, false);

            isHint = false;
        }
    }

    public float CalcPipeRate()
    {
        return CalcPipeRatePercent();
    }

    /// <summary>
    /// Adds the stored path cells of every paired hole and divides by the level's fill count: 20
    /// path cells against a fill count of 25 give 80. Dummy holes count too when they have a pair.
    /// </summary>
    public float CalcPipeRatePercent()
    {
        int sliceCount = 0;
        foreach (FlowHole hole in listHole)
        {
            if (null == hole.pairHole)
                continue;

            sliceCount += hole.path.Count;
        }

        int allSliceCount = (int)levelTable.fillRate;

        return (sliceCount * 100f) / allSliceCount;
    }

    public int CalcFlowCount()
    {
        return CalcFlowConnectedCount();
    }

    /// <summary>
    /// Counts flows whose holes listHole[2i] and listHole[2i+1] are connected, which relies on
    /// GenerateHole adding each pair in order.
    /// </summary>
    public int CalcFlowConnectedCount()
    {
        int result = 0;
        for (int index = 0; index < levelTable.flows.Length; index++)
        {
            Cell firstCell = listHole[index * 2].cell;
            Cell secondCell = listHole[index * 2 + 1].cell;

            if (firstCell.IsConnected(secondCell))
                ++result;
        }

        return result;
    }

    public bool IsComplete()
    {
        // The puzzle is complete when every flow is connected. The hole count would not tell: link
        // mode repeats the last endpoint, and each branch cell adds a dummy hole.
        if (levelTable.flows.Length == CalcFlowConnectedCount() ) 
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the cells whose IsNotFilledCell is true, in listCell order.
    /// </summary>
    public List<Cell> GetNotFilledCells()
    {
        List<Cell> list = new List<Cell>();

        foreach (Cell cell in listCell)
        {
            if (cell.IsNotFilledCell())
            {
                list.Add(cell);
            }
        }

        return list;
    }

    /// <summary>
    /// Percentage of cells marked IsFilled against levelTable.fillRate, cast to int for
    /// onChangeFillRate.
    /// </summary>
    int GetFillRate()
    {
        int filledCount = 0;
        foreach (Cell cell in listCell)
        {
            if (cell.IsFilled)
                filledCount++;
        }
        return (int)(filledCount / levelTable.fillRate * 100);
    }

    /// <summary>
    /// Reapplies the label option to both holes of each flow; the extra link-mode hole and the
    /// dummy holes keep their labels.
    /// </summary>
    public void RefreshLabel()
    {
        for (int index = 0; index < levelTable.flows.Length; index++)
        {
            FlowHole start = listHole[index * 2]; ;
            FlowHole end = listHole[index * 2 + 1];

            start.SetLabel(index, DataContainer<Data.Root>.Data.options.record.label);
            end.SetLabel(index, DataContainer<Data.Root>.Data.options.record.label);
        }
    }

    /// <summary>
    /// Refreshes the board background, every ChangePlaySceneBG under each cell and the one on each
    /// grid line.
    /// </summary>
    public void RefreshBackground()
    {
        boardBg.Refresh();

        foreach (Cell cell in listCell)
        {
            ChangePlaySceneBG[] bgs = cell.gameObject.GetComponentsInChildren<ChangePlaySceneBG>();
            foreach (ChangePlaySceneBG bg in bgs)
            {
                bg.Refresh();
            }
        }

        for (int index = 0; index < listEdgeLine.Count; index++)
        {
            listEdgeLine[index].GetComponent<ChangePlaySceneBG>().Refresh();
        }
    }
}
