/*
 * Shows one time-attack entry's title and best clear count. SetData binds the entry and fills the
 * title. Refresh writes the count with "Clear", or a blank count with "-" while the record is
 * negative. OnChangeRecord refreshes only for the bound entry.
 */
using UnityEngine;

public class TimeAttackRecordCtrl : MonoBehaviour
{
    public tk2dUIItem btn;
    public tk2dTextMesh textTitle;
    public tk2dTextMesh textRecord;
    public tk2dTextMesh textClear;
    
    [System.NonSerialized]
    public Data.TimeAttack timeAttack;

    void Awake()
    {

    }

    void Start()
    {

    }
    
    void OnChangeRecord(Data.TimeAttack timeAttack)
    {
        if(this.timeAttack != timeAttack)
        {
            return;
        }
        
        Refresh();
    }

    void Update()
    {

    }

    public void SetData(Data.TimeAttack timeAttack)
    {
        this.timeAttack = timeAttack;

        textTitle.text = timeAttack.title;
        textTitle.Commit();

        Refresh();
    }
    
    void Refresh()
    {
        if(timeAttack == null)
        {
            return;
        }
        
        int clearCount = timeAttack.record.count;
        
        string countStr = string.Empty;
        if(clearCount >= 0)
        {
            countStr = string.Format("{0}", clearCount);
            textClear.text = "Clear";
        }
        else
        {
            countStr = string.Empty;
            textClear.text = "-";
        }
        
        // textClear changes only when countStr does, so both meshes are committed only then.
        if(textRecord.text != countStr)
        {
            textRecord.text = countStr;
            textRecord.Commit();
            textClear.Commit();
        }
    }
}
