using System;
using System.Collections.Generic;
using UnityEngine;
using Data;

/// <summary>
/// 2014.08.18 Cell에 들어가 있는 흰 공 hole
/// flow 색상에 대한 모든 정보를 갖고 있다.
/// </summary>
public class FlowHole : MonoBehaviour
{
    /// <summary>
    /// flow color on cell background
    /// </summary>
    public tk2dSprite holeSprite;
    public tk2dSprite labelSprite;

    public PlaneMeshObject bgMesh;
    public tk2dTextMesh textLabel;

    /// <summary>
    /// 속해 있는 Cell, 해당하는 Flow의 PairHole(본인의 짝), flow index, 전체 flow 갯수, dummy index
    /// </summary>
    [NonSerialized]
    public Cell cell;
    [NonSerialized]
    public FlowHole pairHole = null;
    [NonSerialized]
    public int flowIndex = 0;
    [NonSerialized]
    public int flowCount = 0;
    [NonSerialized]
    public int dummyIndex = 0;

    /// <summary>
    /// 같은 flows의 같은 index 의 cell의 Path 정보를 갖고 있음
    /// </summary>
    [NonSerialized]
    public PuzzleData.Path path = new PuzzleData.Path();

    /// <summary> R, G, B의 값을 리턴함 </summary>
    int red(int index)
    {
        // Wraps the index into -768..768 with period 1536, then mirrors it: 0 to 255 gives 255,
        // 256 to 512 falls linearly to 0, and beyond that gives 0.
        for (; index > 768; index -= 1536) ;
        for (; index < -768; index += 1536) ;

        index = Mathf.Abs(index);
        if (index <= 255) return 255;
        if (index <= 512) return 512 - index;
        return 0;
    }
    /// <summary>
    /// Green and blue are the same curve shifted by 512, so the three channels form a colour wheel
    /// of 1536 steps.
    /// </summary>
    int green(int index)
    {
        return red(index - 512);
    }
    int blue(int index)
    {
        return red(index + 512);
    }
    /// <summary>
    /// 자주 쓰이는 color를 리턴한다.
    /// 즉 쓸때마다 만드는 색이다.
    /// line 모드와 일반 모드에 따라 다르게 만들어줌
    /// </summary>
    public Color color 
    { 
        get
        {
            Color clr = Color.white;
            if (!PuzzleInfo.IsFlowLink)
            {
                clr = Data.Const.FlowColors[flowIndex];
                // The tiny blue offset keeps dummy holes of one flow index unequal in colour,
                // which the bend colour check relies on.
                clr.b += dummyIndex * 0.001f;
            }
            else
            {
                /// 링크 모드
                int index = flowIndex * 512*3 / (flowCount+1);
                clr = new Color(red(index) / 255.0f, green(index) / 255.0f, blue(index) / 255.0f);
            }
            return clr;
        }
    }
    /// <summary>
    /// pair(짝)이 없으면 dummy, 즉, 이 flowHole에 pairHole이 없다면 dummy
    /// </summary>
    public bool isDummy 
    { 
        get
        {
            return (null == this.pairHole) ? true : false; 
        }
    }

    /// <summary>
    /// FlowHole의 FlowIndex를 검사해서 같은 Flow인지 구별한다.
    /// 같은 FlowIndex면 path의 endCell을 검사해서, 넘겨주는 flowHole의 cell 객체와 같으면 true를 리턴한다.
    /// </summary>
    /// <param name="flowHole"></param>
    /// <returns></returns>
    public bool IsConnected(FlowHole flowHole)
    {
        if (null == flowHole || flowIndex != flowHole.flowIndex)
        {
            return false;
        }

        Cell endCell = path.endCell;
        if (null == endCell)
        {
            return false;
        }

        return endCell == flowHole.cell ? true : false;
    }

    public void Init()
    {
        cell = null;
        pairHole = null;
        flowIndex = 0;
        flowCount = 0;
        dummyIndex = 0;
        bgMesh.renderer.enabled = false;

        if (labelSprite != null)
            labelSprite.renderer.enabled = false;
        path.Clear();
    }

    /// <summary>
    /// 각 hole에 flow index를 넣어주고, 색 위치 셋팅함.
    /// </summary>
    /// <param name="cell">hole이 속한 cell</param>
    /// <param name="flowIndex">해당 페어의 index</param>
    /// <param name="flowCount">전체 flow의 갯수</param>
    /// <param name="pairHole">같은 플로우의 pairHole (더미의 경우 pairHole이 있을 수 없다.</param>
    public void SetData(Cell cell, int flowIndex, int flowCount, FlowHole pairHole, int dummyIndex = 0)
    {
        this.cell = cell;
        this.pairHole = pairHole;
        if (null != pairHole)
        {
            // Links the pair in both directions, so setting either hole is enough.
            pairHole.pairHole = this;
        }
        Vector3 position = cell.transform.localPosition + Vector3.back * 1;
        Vector3 scale = Vector3.one;
        if (PuzzleInfo.IsFlowLink)
        {
            // In link mode a dummy sits slightly in front and a paired hole is shrunk to 0.9.
            if (null == pairHole)
                position = position + Vector3.back * 0.1f;
            else
                scale = Vector3.one * 0.9f;
        }
        this.transform.localPosition = position;
        this.transform.localScale = scale;
        this.flowIndex = flowIndex;
        this.flowCount = flowCount;
        this.dummyIndex = dummyIndex;
        Color color = this.color;
        holeSprite.color = color;
        base.name = "Hole " + flowIndex + " " + cell.name;

        color.a = 0.3f;
        bgMesh.color = color;
    }

    private string FlowLabelText(int flowIndex)
    {
        string label = string.Empty;
        if (!PuzzleInfo.IsFlowLink)
        {
            // Labels flows as letters from 'A' in normal mode and as numbers from 1 in link mode.
            label = ((char)('A' + flowIndex)).ToString();
        }
        else
        {
            label = (flowIndex + 1).ToString();
        }
        return label;
    }
    /// <summary>
    /// flowIndex를 이용해서 label text를 출력한다.
    /// </summary>
    /// <param name="flowIndex"></param>
    /// <param name="showLabel"></param>
    public void SetLabel(int flowIndex, bool showLabel = true)
    {
        if (null == textLabel)
        {
            return;
        }
        if (PuzzleInfo.IsFlowLink)
        {
            // Link mode always shows the label, whatever showLabel says.
            showLabel = true;
        }
        textLabel.renderer.enabled = showLabel;

        if (!showLabel)
        {
            return;
        }
        string label = FlowLabelText(flowIndex);
        textLabel.text = label;
        textLabel.Commit();
    }

    /// <summary>
    /// 라인 Mode(Link) 인 경우 한 cell에 여러개의 홀이 겹쳐있음
    /// 이 경우 한 cell에 여러개의 숫자가 새로운 줄로 표시되도록 함
    /// </summary>
    /// <param name="listFlowIndex"></param>
    /// <param name="showLabel"></param>
    public void SetLabel(List<int> listFlowIndex, bool showLabel = true)
    {
        if (null == textLabel)
        {
            return;
        }
        textLabel.renderer.enabled = showLabel;

        if (!showLabel)
        {
            return;
        }
        string label = string.Empty;
        for (int i = 0; i < listFlowIndex.Count; i++)
        {
            int flowIndex = listFlowIndex[i];
            // A line break comes before the third label, and the text shrinks to 0.8 when more
            // than two are shown.
            if (i == 2)
                label += "\n";
            label += FlowLabelText(flowIndex);
        }
        textLabel.scale = Vector3.one * (listFlowIndex.Count > 2 ? 0.8f : 1.0f);
        textLabel.text = label;
        textLabel.Commit();
    }

    public void ShowBackground(bool show)
    {
        bgMesh.renderer.enabled = show;
    }

    /// <summary>
    /// 보고있는 현재 Hole을 trim 시킴.
    /// 잘린 Hole 전부 trim 시킴
    /// </summary>
    /// <param name="index"></param>
    public void PathCutOff(int index = 0)
    {
        FlowHole pointer = this;
        while (pointer != null)
        {
            // The end cell is read before Trim so the next hole in the chain can still be found
            // after this path is cut.
            Cell cell = pointer.path.endCell;
            pointer.path.InvalidatePath(false, index);
            pointer.path.InvalidateBackground(false, index);
            pointer.path.Trim(index, pointer);
            if(cell == null)
                break;
            pointer = cell.flowHole;
            // Only the first hole is cut from the given index; every following hole is cleared
            // from its start.
            index = 0;
        }
    }

    public void StartAnimation()
    {
        if (!PuzzleInfo.IsFlowLink) return;
        CancelInvoke("ScaleUpAnimation");
        // Restarting the repeat first keeps a second call from stacking another three-second
        // pulse.
        InvokeRepeating("ScaleUpAnimation", 0, 3.0f);
    }

    public void StopAnimation()
    {
        CancelInvoke("ScaleUpAnimation");
    }

    void ScaleUpAnimation()
    {
        iTween.Stop(gameObject);
        // Stops any running tween and resets the scale so each pulse starts from 1.
        gameObject.transform.localScale = Vector3.one;
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1.2f, "y",1.2f, "time", 0.2f, "oncomplete", "ScaleDownAnimation"));
    }

    void ScaleDownAnimation()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.2f));
    }
}
