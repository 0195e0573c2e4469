/*
 * Static logging front end for Unity's Debug class. Each call reads isDebugLogEnabled from a
 * singleton component and forwards the message to Debug only when the flag is true. The scriptName
 * overloads append " : " and the script name to the message.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class DebugHelper : MonoBehaviour
{
	

	#region SINGLETON
	private static DebugHelper _instance;
	/// <summary>
	/// Lazily finds a DebugHelper in the scene or creates a GameObject named DebugHelper, so the
	/// first log call can add an object to the scene.
	/// </summary>
	private static DebugHelper Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<DebugHelper>();
			}
			if (_instance == null)
			{
				_instance = new GameObject("DebugHelper").AddComponent<DebugHelper>();
			}
			return _instance;
		}
	}
	#endregion
	public bool isDebugLogEnabled = true;
	public List<string> scriptList = new List<string>();
	public List<bool> allowanceList = new List<bool>();

    void Awake()
    {
        // Copies the script-name and allowance lists held by the DebugHelperData asset.
        scriptList = DebugHelperData.ScriptNames;
        allowanceList = DebugHelperData.AllowanceList;
    }
	public static void Log(System.Object message)
	{
		if (Instance.isDebugLogEnabled)
		{
			Debug.Log(message);
		}
	}
	public static void LogError(object message)
	{
		if (Instance.isDebugLogEnabled)
		{
			Debug.LogError(message);
		}
	}

	public static void LogError(object message, UnityEngine.Object context)
	{
		if (Instance.isDebugLogEnabled)
		{
			Debug.LogError(message, context);
		}
	}

	public static void LogWarning(System.Object message)
	{
		if (Instance.isDebugLogEnabled)
		{
			Debug.LogWarning(message);
		}
	}
	public static void LogWarning(object message, UnityEngine.Object context)
	{
		if (Instance.isDebugLogEnabled)
		{
			Debug.LogWarning(message, context);
		}
	}
	public static void LogException(Exception message)
	{
		if (Instance.isDebugLogEnabled)
		{
			Debug.LogException(message);
		}
	}

	public static void Log(System.Object message, string scriptName)
	{
		if (Instance.isDebugLogEnabled)
		{
            // For example, Log("hit", "Gun") prints "hit : Gun".
            Debug.Log(message + " : " + scriptName);
        }
	}
	public static void LogError(object message, string scriptName)
	{
	    if (Instance.isDebugLogEnabled)
	    {
	        Debug.LogError(message + " : " + scriptName);
	    }
	}
	public static void LogWarning(System.Object message, string scriptName)
	{
	    if (Instance.isDebugLogEnabled)
	    {
	        Debug.LogWarning(message + " : " + scriptName);
	    }
	}
}
