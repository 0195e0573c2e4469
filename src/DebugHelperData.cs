/*
 * ScriptableObject store for per-script debug settings: a list of script names and a matching list
 * of flags, exposed through static properties that proxy a lazily loaded instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class DebugHelperData : ScriptableObject
{
    // This is a private singleton being initialized on use for use by static accessors.
    private static DebugHelperData instance;
    [SerializeField]
    private List<string> scriptNames = new List<string>();
    [SerializeField]
    private List<bool> allowanceList = new List<bool>();
    /// <summary>
    /// Loads the DebugHelperAsset resource on first use. If that resource is absent, an empty
    /// in-memory instance is created, so the static properties always have an instance to read.
    /// </summary>
    private static DebugHelperData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load("DebugHelperAsset") as DebugHelperData;
                if(instance == null)
                {
                    instance = CreateInstance<DebugHelperData>();
                }
            }

            return instance;
        }
    }

    public static List<string> ScriptNames
    {
        get
        {
            return Instance.scriptNames;
        }
        // The setters replace the list reference on the cached instance.
        set
        {
            Instance.scriptNames = value;
        }
    }

    public static List<bool> AllowanceList
    {
        get
        {
            return Instance.allowanceList;
        }
        set
        {
            Instance.allowanceList = value;
        }
    }

    void Awake()
    {
    }

    void OnEnable()
    {

    }

    void Start()
    {

    }

    void Update()
    {

    }

    void OnDisable()
    {
    }

    public static void Save()
    {
    }
}
