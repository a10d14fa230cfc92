/*
 * Menu scene for time attack, showing the current package name and one record control for each
 * time-attack entry. Entering adds the blur listener, shows the top overlay and lays out the
 * controls. The tutorial opens once, and its flag is saved. The board-size button opens the
 * package popup and lays out again when it closes; a record button makes its entry current and
 * changes to the play scene.
 */
using UnityEngine;
using System;

public class TimeAttackSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    #region UI Region
    [UnityEngine.SerializeField] [UnityEngine.HideInInspector] private tk2dTextMesh ui_btnBoardSize_textSize;
    #endregion UI Region

    public TimeAttackRecordCtrl[] timeAttackRecordCtrls;

    public void DoDataExchange()
    {

    }
    
    public void OnEnterScene(object lastScene)
    {
        Messenger<bool>.AddListener("REQUEST_BLUR", OnRequestBlur);
        Scene.ShowOverlay("TopMenuOverlay", "Time Attack");
        RecalcLayout();

        if(DataContainer<Data.Root>.Data.options.record.isFirstTimeAttack == true)
        {
            Scene.ShowPopup("TutorialTimePopup", null, null);
            
            // Cleared and saved right after showing, so the tutorial appears only on the first
            // visit.
            DataContainer<Data.Root>.Data.options.record.isFirstTimeAttack = false;
            DataContainer<Data.Root>.Data.options.SaveContext();
        }
    }
    
    public void OnLeaveScene()
    {
        Messenger<bool>.RemoveListener("REQUEST_BLUR", OnRequestBlur);
        Scene.CloseOverlay("TopMenuOverlay");
    }

    private void OnEscape()
    {
        Sound.Play("sfx3-btn-next", 1f);
        Scene.Back();
    }
    void OnRequestBlur(bool enable)
    {
        Scene.SetBlur(Scene.SceneCamera, enable, new Color(0f, 0f, 0f, 0.75f));
    }
    
    public void OnChangePackageTable()
    {
        RecalcLayout();
    }
    
    public void RecalcLayout()
    {
        Data.Package package = DataContainer<Data.Root>.Data.currentTimeAttackPacakge;
        
        if(ui_btnBoardSize_textSize.text != package.name)
        {
            ui_btnBoardSize_textSize.text = package.name;
            ui_btnBoardSize_textSize.Commit();
        }
        
        for (int i = 0; i < timeAttackRecordCtrls.Length; i++)
        {
            // Controls are filled by position, so package.timeAttack needs at least as many
            // entries as there are controls.
            Data.TimeAttack timeAttack = package.timeAttack[i];
            timeAttackRecordCtrls[i].SetData(timeAttack);
        }
    }

    void OnBtnTimeAttackPlay(tk2dUIItem obj)
    {
        Sound.Play("sfx3-btn-next", 1f);
        
        // The clicked item is matched against each control's btn, and the same index selects the
        // entry.
        int index = Array.FindIndex(timeAttackRecordCtrls, item => item.btn == obj);
        
        Data.TimeAttack timeAttack = DataContainer<Data.Root>.Data.currentTimeAttackPacakge.timeAttack[index];
        DataContainer<Data.Root>.Data.currentTimeAttackPacakge.currentTimeAttack = timeAttack;
        Scene.ChangeTo("TimeAttackPlayScene");
    }

    #region UI Event Region
    void OnClick_ui_btnBoardSize()
    {
        Sound.Play("sfx3-btn-next", 1f);
        // The result is ignored, and the layout is always recalculated in case the package
        // changed.
        Scene.ShowPopup("BoardSizePopup", null, delegate(object result)
        {
            OnChangePackageTable();
        });
    }
    #endregion UI Event Region
}
