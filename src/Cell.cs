using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Data;

/// <summary>
/// 2014. 8. 17 낱개의 Cell 에 적용되는 스크립트
/// 게임 뿐 아니라, Editor에서 제작시에도 기본적인 정보를 가지고 있도록 함
/// </summary>
public class Cell : MonoBehaviour
{
    /// <summary>
    /// Cell이 어디에 위치 한지 알기 위해
    /// </summary>
    [NonSerialized]
    public Point point;

    /// <summary>
    /// Cell의 타입 
    /// </summary>
    public eType type = eType.NORMAL;

    public enum eType
    {
        NORMAL,
        BRIDGE,
        BLOCK,
        BEND,
        CROSS,
    };

    /// <summary>
    /// 코인(DOT) 유무
    /// </summary>
    [NonSerialized]
    public bool coin = false;

    /// <summary>
    /// Cell이 가지는 flow 그림 셋
    /// 0,1,2,3 은 좌우상하를 나타냄
    /// </summary>
    public tk2dSprite[] pathSprites; // 0,1,2,3 : L,R,U,D
    // 0,1,2,3 : L-U, L-D, R-U, R-D
    public tk2dSprite[] bendSprites;

    /// <summary>
    /// 배경
    /// </summary>
    public tk2dSlicedSprite bg;

    [NonSerialized]
    public Camera viewCamera;
    public tk2dSlicedSprite notFilledBg;
    private bool isNotFilled = false;
    private Tweener highlightTween = null;

    /// <summary>
    /// hole의 색깔 cell bg 색은 따로 있다.
    /// </summary>
    [NonSerialized]
    public Color color = Color.black;

    public List<FlowHole> listFlowHole = new List<FlowHole>();
    /// <summary>
    /// Setting replaces only the first hole and setting null clears all of them, so extra holes in
    /// the list are kept only by adding to it directly.
    /// </summary>
    public FlowHole flowHole { get { return listFlowHole.Count == 0 ? null : listFlowHole[0]; }
        set
        {
            if (null == value)
            {
                listFlowHole.Clear();
            }
            else if (listFlowHole.Count == 0)
                listFlowHole.Add(value);
            else
                listFlowHole[0] = value;
        }
    }

    public List<FlowHole> listStartHole = new List<FlowHole>();
    /// <summary>
    /// A new start hole goes to the front unless it is already listed, so the getter returns the
    /// most recently set one.
    /// </summary>
    public FlowHole startHole { get { return listStartHole.Count == 0 ? null : listStartHole[0]; }
        set 
        {
            if (null == value)
            {
                listStartHole.Clear();
            }
            else if (listStartHole.IndexOf(value) < 0)
                listStartHole.Insert(0, value);
        }
    }

    /// <summary>
    /// True only when two or more holes share this cell.
    /// </summary>
    public bool isMultiHole { get { return  listFlowHole.Count <= 1 ?  false : true; } }

    public void Init()
    {
        listFlowHole.Clear();
        listStartHole.Clear();
        coin = false;
        color = Color.black;
        SetRenderInit();
    }

    /// <summary>
    /// point.x를 리턴, point.x는 퍼즐의 index x를 가진다.
    /// </summary>
    public int x
    {
        get
        {
            return this.point.x;
        }
    }

    /// <summary>
    /// point.y를 리턴, point.y는 퍼즐의 index y를 가진다.
    /// </summary>
    public int y
    {
        get
        {
            return this.point.y;
        }
    }

    /// <summary>
    /// PathSprite를 가져와서 하나라도 renderer가 null이 아니고,
    /// 하나라도 enable이면 true를 리턴함
    /// </summary>
    public bool IsFilled
    {
        // Uses renderer.enabled on the path sprites as the filled state, so anything that hides
        // them also makes the cell count as unfilled.
        get
        {
            bool filled = false;

            if (this.pathSprites == null)
            {
                return filled;
            }

            foreach (var spr in this.pathSprites)
            {
                if (spr == null)
                {
                    continue;
                }

                if (spr.renderer == null)
                {
                    continue;
                }

                if (spr.renderer.enabled)
                {
                    filled = true;
                    break;
                }
            }

            return filled;
        }
    }

    /// <summary>
    /// Cell의 point를 셋팅한다.
    /// Cell 이름 역시 Cell_{0}_{1} 형식으로 바꾼다
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="point"></param>
    public void SetData(int width, int height, Point point)
    {
        this.point = point;

        base.name = string.Format("Cell_{0}_{1}", point.x, point.y);
    }

    /// <summary>
    /// 연결되어 있는지 여부를 리턴
    /// </summary>
    /// <param name="cell"></param>
    /// <returns></returns>
    public bool IsConnected(Cell cell)
    {
        // Checks both directions because each hole's path holds its own endCell, so a link may be
        // recorded on either side.
        if (null == cell || null == flowHole || null == cell.flowHole)
        {
            return false;
        }
        for (int i = 0; i < listFlowHole.Count; i++)
        {
            FlowHole hole1 = listFlowHole[i];
            for (int j = 0; j < cell.listFlowHole.Count; j++ )
            {
                FlowHole hole2 = cell.listFlowHole[j];
                if (hole1.IsConnected(hole2) || hole2.IsConnected(hole1))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 페어로 연결 되어 있는지 리턴
    /// </summary>
    /// <param name="cell"></param>
    /// <returns></returns>
    public bool IsPair(Cell cell)
    {
        if (null == cell || null == flowHole || null == cell.flowHole)
        {
            return false;
        }
        for (int i = 0; i < listFlowHole.Count; i++)
        {
            for (int j = 0; j < cell.listFlowHole.Count; j++)
            {
                if (listFlowHole[i].pairHole == cell.listFlowHole[j])
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 방향
    /// </summary>
    public enum eDirection
    {
        NONE = -1,
        LEFT = 0,
        RIGHT = 1,
        UP,
        DOWN,
    };

    /// <summary>
    /// 현재 위치에서 다른 Cell의 방향 (LEFT, RIGHT, UP, DOWN)을 리턴함
    /// </summary>
    /// <param name="cell">비교할 Cell의 포지션</param>
    /// <returns></returns>
    public eDirection DirectionTo(Cell cell)
    {
        // Returns NONE for the same cell and for cells in neither the same row nor column; callers
        // skip drawing on NONE.
        eDirection dir = eDirection.NONE;

        if (null == cell)
        {
            return dir;
        }

        if (this.point == cell.point)
        {
            dir = eDirection.NONE;
        }
        else if (this.point.x == cell.point.x)
        {
            // 상대의 y값이 더 크면 UP, 작으면 DOWN
            dir = (this.point.y < cell.point.y) ? eDirection.UP : eDirection.DOWN;
        }
        else if (this.point.y == cell.point.y)
        {
            dir = (this.point.x < cell.point.x) ? eDirection.RIGHT : eDirection.LEFT;
        }

        return dir;
    }

    /// <summary>
    /// render를 초기화 한다.
    /// pathsprite, bendsprite의 renderer.enable을 false로
    /// bg는 alpha 0로 만든다
    /// </summary>
    public void SetRenderInit()
    {
        bg.color = Color.clear;
        if (pathSprites != null)
        {
            foreach (var sprite in pathSprites)
            {
                sprite.renderer.enabled = false;
            }
        }

        if (bendSprites != null)
        {
            foreach (var sprite in bendSprites)
            {
                sprite.renderer.enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Cell에 들어가 있는 hole 정보를 가지고 그려준다.
    /// </summary>
    /// <param name="cell">hole이 들어가 있는 cell</param>
    /// <param name="flowHole">hole 정보</param>
    public void SetRenderInfo(Cell cell, FlowHole flowHole, bool isShowPath = true, bool isShowBG = true)
    {
        if (pathSprites == null)
        {
            return;
        }

        Color color = flowHole.color;
        if (isShowPath)
        {
            eDirection dir = DirectionTo(cell);
            if (eDirection.NONE != dir)
            {
                // The eDirection value indexes pathSprites directly, so the sprite order must stay
                // L, R, U, D (0 to 3).
                pathSprites[(int)dir].renderer.enabled = true;
                pathSprites[(int)dir].color = color;
            }
        }
    }
    
    /// <summary>
    /// eBendDirection.
    /// LEFT_UP 등
    /// </summary>
    public enum eBendDirection
    {
        NONE = -1,
        LEFT_UP = 0,
        LEFT_DOWN,
        RIGHT_UP,
        RIGHT_DOWN,
    }

    /// <summary>
    /// 이 Cell을 갱신한다. 
    /// 다른 Cell 방향의 path sprite를 표시하고 bend sprite를 갱신한다.
    /// </summary>
    /// <param name="cell"></param>
    /// <param name="path"></param>
    /// <param name="color"></param>
    public void InvalidateCell(Cell cell, PuzzleData.Path path, Color color, bool show)
    {
        if (pathSprites == null)
        {
            return;
        }

        eDirection dir = DirectionTo(cell);
        if (eDirection.NONE == dir)
        {
            return;
        }

        pathSprites[(int)dir].renderer.enabled = show;
        pathSprites[(int)dir].color = color;

        InvalidateBend(cell, path, color, show);
    }

    /// <summary>
    /// 방향에 해당하는 bend sprite를 화면에 표시
    /// </summary>
    /// <param name="cell"></param>
    /// <param name="path"></param>
    /// <param name="color"></param>
    private void InvalidateBend(Cell cell, PuzzleData.Path path, Color color, bool show)
    {
        if (bendSprites == null || bendSprites.Length <= 0)
        {
            return;
        }

        if (null == path.endCell)
        {
            return;
        }

        // Each direction touches the two bends that share that side, e.g. LEFT updates LEFT_DOWN
        // and LEFT_UP.
        eDirection dir = DirectionTo(cell);
        if (eDirection.NONE == dir)
        {
            return;
        }
        
        if (bendSprites != null && bendSprites.Length > 0)
        {
            if (dir == eDirection.LEFT)
            {
                InvalidateBend(path, color, show, eBendDirection.LEFT_DOWN, eDirection.LEFT, eDirection.DOWN);
                InvalidateBend(path, color, show, eBendDirection.LEFT_UP, eDirection.LEFT, eDirection.UP);
            }
            else if (dir == eDirection.RIGHT)
            {
                InvalidateBend(path, color, show, eBendDirection.RIGHT_DOWN, eDirection.RIGHT, eDirection.DOWN);
                InvalidateBend(path, color, show, eBendDirection.RIGHT_UP, eDirection.RIGHT, eDirection.UP);
            }
            else if (dir == eDirection.UP)
            {
                InvalidateBend(path, color, show, eBendDirection.LEFT_UP, eDirection.LEFT, eDirection.UP);
                InvalidateBend(path, color, show, eBendDirection.RIGHT_UP, eDirection.RIGHT, eDirection.UP);
            }
            else if (dir == eDirection.DOWN)
            {
                InvalidateBend(path, color, show, eBendDirection.LEFT_DOWN, eDirection.LEFT, eDirection.DOWN);
                InvalidateBend(path, color, show, eBendDirection.RIGHT_DOWN, eDirection.RIGHT, eDirection.DOWN);
            }
        }
    }

    /// <summary>
    /// 특정 방향으로 bend sprite를 보여준다.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="color"></param>
    /// <param name="dirBend"></param>
    /// <param name="dir1"></param>
    /// <param name="dir2"></param>
    private void InvalidateBend(PuzzleData.Path path, Color color, bool show, eBendDirection dirBend, eDirection dir1, eDirection dir2)
    {
        if (bendSprites == null || bendSprites.Length <= 0)
        {
            return;
        }

        if (pathSprites == null || pathSprites.Length <= 0)
        {
            return;
        }

        if (null == path.endCell)
        {
            return;
        }

        // The bend is always hidden first and shown again only if every check below passes, so
        // hiding a path removes its bends.
        bendSprites[(int)dirBend].renderer.enabled = false;

        if (!show)
        {
            return;
        }

        // The path's end cell never draws a bend.
        if (path.endCell == this)
        {
            return;
        }

        // A bend shows only when both arms are visible with the same colour; different flows
        // meeting here show no bend.
        if (!pathSprites[(int)dir1].renderer.enabled || !pathSprites[(int)dir2].renderer.enabled)
        {
            return;
        }

        if (pathSprites[(int)dir1].color != color || pathSprites[(int)dir2].color != color)
        {
            return;
        }

        bendSprites[(int)dirBend].renderer.enabled = true;
        bendSprites[(int)dirBend].color = color;
    }

    /// <summary>
    /// 채워지지 않은 Cell 애니메이션을 시작하거나 멈춤
    /// </summary>
    /// <param name="show"></param>
    public void ShowNotFilledAnimation(bool show)
    {
        if (show)
        {
            isNotFilled = true;
            StartCoroutine(NotFilledAnimation());
        }
        else
        {
            isNotFilled = false;
        }
    }

    IEnumerator NotFilledAnimation()
    {
        int index = 0;
        notFilledBg.gameObject.SetActive(true);
        while (isNotFilled)
        {
            int flowLength = DataContainer<Root>.Data.currentLevel.flows.Length;
            int newIndex = UnityEngine.Random.Range(0, flowLength);
			// With one flow, repeating the same colour is allowed; otherwise a new index differing
			// from the last one is picked.
			if(index == newIndex && flowLength > 1) continue;
			index = newIndex;
            notFilledBg.color = Data.Const.FlowColors[index];
            yield return new WaitForSeconds(0.2f);
        }
        notFilledBg.color = Data.Const.FlowColors[index];

        notFilledBg.color = new Color32(0, 0, 0, 10);
        notFilledBg.gameObject.SetActive(false);
    }

    public bool IsNotFilledCell()
    {
        if (type == eType.BLOCK)
            return false;
        return !IsFilled;
    }

    public void Highlight()
    {
        if (highlightTween != null && !highlightTween.isComplete)
            highlightTween.Complete();
        // Uses the start hole when no flow hole is set; one of them must be non-null or reading
        // the colour throws.
        FlowHole firstHole = flowHole == null ? startHole : flowHole;
        Color color = firstHole.color;
        color.a = 0.75f;
        bg.color = Color.clear;
        // Two yoyo loops go to the colour and back, then the bg takes the pair cell's colour,
        // cleared when the flow is unconnected.
        TweenParms parms = new TweenParms().Prop("color", color).Ease(EaseType.EaseOutQuad).Loops(2, LoopType.Yoyo).OnComplete(() =>
        {
            if (firstHole == null)
                return;
            if (firstHole.pairHole == null)
                return;
            bg.color = firstHole.pairHole.cell.bg.color;

            if (!firstHole.cell.IsConnected(firstHole.pairHole.cell))
                bg.color = Color.clear;
        });
        highlightTween = HOTween.To(bg, 0.3f, parms);
    }

    public void StopHighlight()
    {
        // Completing rather than killing runs OnComplete, so the bg still ends in its settled
        // colour.
        if (highlightTween != null && !highlightTween.isComplete)
            highlightTween.Complete();
    }
}
