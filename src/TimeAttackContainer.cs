/*
 * Loads time-attack tables and saved records for a file name, normalizes the records against the
 * tables, and writes the records back to persistent storage. The public Load must run first,
 * because Save and Reset use fileName and records.
 */
using System;
using PriveLio.DataBuilder;

public class TimeAttackContainer
{
    public TimeAttackTables tables;
    public TimeAttackRecords records;
    private string fileName = string.Empty;
    public static Action onChangeCount = null;

    private void LoadPost()
    {
    }

    public void Reset()
    {
        for (int i = 0; i < records.list.Count; i++)
        {
            records.list[i].Init();
        }
    }

    public void Load(string fileName)
    {
        // A repeat call with the same name keeps the current data. An empty name never loads,
        // because fileName starts empty.
        if (this.fileName == fileName)
        {
            return;
        }

        this.fileName = fileName;
        this.Load();
    }

    private void Load()
    {
        if (fileName == string.Empty)
        {
            return;
        }

        tables = PriveLio.DataBuilder.TableRecord.LoadTable<TimeAttackTables>(fileName + "_tables");
        var path = UnityEngine.Application.persistentDataPath + "//" + fileName + "_records.xml";
        records = PriveLio.DataBuilder.TableRecord.LoadRecord<TimeAttackRecords>(path, true, true, true);
        // If the first record load reports an exception, it is retried with the last flag set to
        // false.
        if (TableRecord.lastException == true)
        {
            records = PriveLio.DataBuilder.TableRecord.LoadRecord<TimeAttackRecords>(path, true, true, false);
        }

        Normalize();

        LoadPost();
    }
    
    public void Save()
    {
        var path = UnityEngine.Application.persistentDataPath + "//" + fileName + "_records.xml";
        PriveLio.DataBuilder.TableRecord.SaveRecord<TimeAttackRecords>(path, records, true, true, true);
    }

    private void Normalize()
    {
        records.Normalize(tables);
    }

    public void dump()
    {
        tables.dump();
        records.dump();
    }
}
