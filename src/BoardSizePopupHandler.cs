/*
 * Lets the player choose which time-attack package is current from a row of buttons.
 * DoDataExchange shows the Icon child only on the button whose index equals the current package's
 * num. A click maps the button back to its index, makes that trial package current, stores the
 * index in the record, saves it and closes the popup.
 */
using UnityEngine;
using System;

public class BoardSizePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    public GameObject ui;
    public tk2dUIItem[] btnBoards;
    
    #region IHandlerBase member
    public void DoDataExchange()
    {
        for(int i = 0 ; i < btnBoards.Length ; i++)
        {
            // The match assumes package num follows button order, so num 2 lights the third button
            // and hides every other Icon.
            if(DataContainer<Data.Root>.Data.currentTimeAttackPacakge.num == i)
            {
                btnBoards[i].transform.Find("Icon").GetComponent<tk2dSprite>().gameObject.SetActive(true);
            }
            else
            {
                btnBoards[i].transform.Find("Icon").GetComponent<tk2dSprite>().gameObject.SetActive(false);
            }
        }
    }
    #endregion IHandlerBase member

    #region IPopup member
    public void OnEnterPopup(object param)
    {
        iTween.ScaleFrom(ui, new Vector3(1f, 0f, 1f), 0.5f);
    }
    
    public void OnLeavePopup()
    {

    }
    #endregion IPopup member

    #region UI Event
    private void OnEscape()
    {
        Scene.ClosePopup();
    }

    void OnClickBtnSizeItem(tk2dUIItem btn)
    {
        Sound.Play("sfx3-btn-next", 1f);
        int index = Array.FindIndex(btnBoards, item => item == btn);
        
        // A sender that is not in btnBoards gives -1, so the popup closes and the selection stays
        // as it was.
        if(index < 0)
        {
            Scene.ClosePopup();
            return;
        }
        
        DataContainer<Data.Root>.Data.currentTimeAttackPacakge = DataContainer<Data.Root>.Data.packageTables.trialPackages[index];
        
        DataContainer<Data.Root>.Data.packageTables.record.trialPackage = index;
        DataContainer<Data.Root>.Data.packageTables.SaveContext();
        Scene.ClosePopup();
    }

    void OnClickCloseArea()
    {
        Scene.ClosePopup();
    }
    #endregion UI Event
}
