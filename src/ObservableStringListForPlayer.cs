/*
 * Keeps a list of player entry strings and reports changes to two kinds of subscribers. Indexer
 * writes, AddOrUpdate, Add and Remove end in OnListChangedReturnsCommaSeperated, which first sends
 * propertyName and the raw list to listChanged. It then looks up every entry in
 * PlayerUpgradeDataHolder, collects its playerId byte, and passes the converted id list to the
 * object-typed subscribers. Initialize sets the name that both callbacks report.
 */
using System.Collections.Generic;
using System;
using UnityEngine;



[Serializable]
public class ObservableStringListForPlayer
{
    public List<string> customList;
    /// <summary>
    /// Gets the property name and the output of Utility.ToCommaSeparateList over the player ids.
    /// </summary>
    public Action<string, object> listChangedReturnsCommaSeperated = null;
    public Action<string, List<string>> listChanged;
    string propertyName;

    public ObservableStringListForPlayer()
    {
        customList = new List<string>();
    }

    /// <summary>
    /// listChanged goes first when subscribed, and the id subscribers are skipped if the list is
    /// empty, so removing the final entry reaches only listChanged.
    /// </summary>
    public void OnListChangedReturnsCommaSeperated()
    {
        OnListChanged();
        if (listChangedReturnsCommaSeperated != null)
        {

            List<byte> ids = new System.Collections.Generic.List<byte>();
            for (int i = 0; i < customList.Count; i++)
            {
                ids.Add(torrelio.ui.mazemilitia.PlayerUpgradeDataHolder.Instance.GetPlayerUpgradeDataOf(customList[i]).playerId);
            }
            if (ids.Count > 0)
                listChangedReturnsCommaSeperated(propertyName, Ixnenor.MazeMilitia.Gameplaycode.Utility.ToCommaSeparateList(ids));
        }
    }
    void OnListChanged()
    {
        if (listChanged != null)
            listChanged(propertyName, customList);
    }
    public void RegisterValueChangedListener(Action<string, object> listChangedEvent)
    {
        listChangedReturnsCommaSeperated += listChangedEvent;
    }
    public void RegisterValueChangedListener(Action<string, List<string>> listChangedEvent)
    {
        listChanged += listChangedEvent;
    }
    public void DeRegisterValueChangedListener(Action<string, object> listChangedEvent)
    {
        listChangedReturnsCommaSeperated = null;
        listChangedReturnsCommaSeperated += listChangedEvent;
    }
    public void DeRegisterValueChangedListener(Action<string, List<string>> listChangedEvent)
    {
        listChanged = null;
        listChanged += listChangedEvent;
    }


    public void Initialize(string pName)
    {
        propertyName = pName;
    }


    public void Initialize(List<string> list, string pName)
    {
        // Only an empty current list is replaced, and the caller's list is then shared rather than
        // copied, so later edits through either reference affect both.
        if (this.customList.Count == 0)
            this.customList = list;


        this.propertyName = pName;
    }

    public int Count
    {
        get
        {
            return this.customList.Count;
        }
    }

    public void Clear()
    {
        this.customList.Clear();
    }

    /// <summary>
    /// -1 acts as no index: get returns null, and set stores nothing yet still fires notifications.
    /// </summary>
    public string this[int key]
    {
        get
        {
            string value = null;
            if (key != -1)
                value = this.customList[key];
            return value;
        }
        set
        {
            if (key != -1)
                this.customList[key] = value;


            this.OnListChangedReturnsCommaSeperated();
        }
    }

    public void AddOrUpdate(string value)
    {
        // In the list?
        if (!Contains(value))
            // No: Add it
            AddPrivate(value);
        else
        {
            // Yes: Find out where and update
            int pos = Index(value);
            if (pos != -1)
                this.customList[pos] = value;
        }
        // Fires whether the value was appended or was already present.
        this.OnListChangedReturnsCommaSeperated();
    }

    public void Add(string value, bool checkContains = true)
    {
        if (checkContains)
        {
            if (!Contains(value))
            {
                // Logs the property name and value at error level each time a new entry is added
                // under the duplicate check.
                DebugHelper.LogError(propertyName + " : " + value);
                this.AddPrivate(value);
                this.OnListChangedReturnsCommaSeperated();
            }

        }
        else
        {
            // Skipping the check allows duplicate entries, and the IndexOf-based Remove then
            // deletes only the first occurrence.
            this.AddPrivate(value);
            this.OnListChangedReturnsCommaSeperated();
        }
    }

    public void Remove(string key)
    {
        int pos = Index(key);
        // Absent values change nothing and raise no notification.
        if (pos != -1)
        {
            this.customList.RemoveAt(pos);
            this.OnListChangedReturnsCommaSeperated();
        }
    }

    public bool Contains(string value)
    {
        return this.customList.Contains(value);
    }

    void AddPrivate(string value)
    {
        this.customList.Add(value);
    }

    int Index(string value)
    {
        return this.customList.IndexOf(value);
    }
}
