using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

/// \ingroup Gameplaycode
/// @{


/// <summary>
/// This is Atlas garbage managing class.
/// </summary>
public class AtlasManager : MonoBehaviour
{
	/// <summary>
	/// The instance of AtlasManager.
	/// </summary>
	public static AtlasManager Instance;

	/// <summary>
	/// To avoid destroy of AtlasManager on OnLoad.
	/// </summary>
	public bool dontDestroyOnLoad = true;

	private Dictionary<string, Atlas> _atlasesInUse = new Dictionary<string, Atlas>();
	private Dictionary<string, int> _atlasLocks = new Dictionary<string, int>();

	/// <summary>
	/// This method is used to load Atlas from "Resources" folder.
	/// </summary>
	/// \param atlasPath parameter contain Atlas path.
	public Atlas LoadAtlasAtPath(string atlasPath)
	{
		/* if atlas is already in memory then dont load it again 
		 * and don't try to load it asynchronously. */
		if(_atlasesInUse.ContainsKey(atlasPath))
		{
			if(_atlasesInUse[atlasPath] != null)
			{
				++_atlasLocks[atlasPath];
				return _atlasesInUse[atlasPath];
			}
			else
			{
				_atlasLocks.Remove(atlasPath);
				_atlasesInUse.Remove(atlasPath);
				return LoadAtlasAtPath(atlasPath);
			}
		}

		Atlas loadedAtlas = Resources.Load<Atlas>(atlasPath);
		_atlasesInUse.Add(atlasPath, Instantiate(loadedAtlas));
		if(dontDestroyOnLoad)
			DontDestroyOnLoad(_atlasesInUse[atlasPath]);
		_atlasLocks.Add(atlasPath, 1);
		return _atlasesInUse[atlasPath];
	}

	/// <summary>
	/// This method is used to get Atlas reference if it was already created or loaded. 
	/// If Atlas Not Found in AtlasManger then it return null.
	/// </summary>
	/// \param atlasPath parameter contain Atlas path or name for which you wna tot get reference.
	public Atlas GetAtlasRefernce(string atlasPath)
	{
		Atlas atlasRef = null;
		if(_atlasesInUse.ContainsKey(atlasPath))
		{
			atlasRef = _atlasesInUse[atlasPath];
		}
		return atlasRef;
	}

	/// <summary>
	/// This method is used to load Atlas Asynchronously from "Resources" folder.
	/// It stores the returned pointer in AtlasManger.
	/// </summary>
	/// \param atlasPath parameter contain Atlas path. When Atlas loaded then it sends reference in aciton.
	/// \param actionOnAtlasLoad parameter contain Action type object to receive reference on Asynchronously loading complete.
	public void LoadAtlasAtPathAsync(string atlasPath, Action<Atlas> actionOnAtlasLoad)
	{
		/* if atlas is already in memory then dont load it again 
		 * and don't try to load it asynchronously. */
		if(_atlasesInUse.ContainsKey(atlasPath))
		{
			if(_atlasesInUse[atlasPath] != null)
			{
				++_atlasLocks[atlasPath];
				if(actionOnAtlasLoad != null)
					actionOnAtlasLoad(_atlasesInUse[atlasPath]);
			}
			else
			{
				_atlasLocks.Remove(atlasPath);
				_atlasesInUse.Remove(atlasPath);
				LoadAtlasAtPathAsync(atlasPath, actionOnAtlasLoad);
			}
		}
		else
		{
			Timing.RunCoroutine(LoadAsyncAtlas(atlasPath, delegate(Atlas atlas) 
				{
					Atlas existing;
					if(_atlasesInUse.TryGetValue(atlasPath, out existing) && existing != null)
					{
						++_atlasLocks[atlasPath];
						if(actionOnAtlasLoad != null)
							actionOnAtlasLoad(existing);
						return;
					}
					_atlasesInUse.Remove(atlasPath);
					_atlasLocks.Remove(atlasPath);
					_atlasesInUse.Add(atlasPath, Instantiate(atlas));
					if(dontDestroyOnLoad)
						DontDestroyOnLoad(_atlasesInUse[atlasPath]);
					_atlasLocks.Add(atlasPath, 1);
					if(actionOnAtlasLoad != null)
						actionOnAtlasLoad(_atlasesInUse[atlasPath]);
				}));
		}
	}

	/// <summary>
	/// This coroutine is used to load Atlas Asynchronously using custom coroutine called "Timing.RunCoroutine(IEnumerator)" .
	/// </summary>
	/// \param atlasPath parameter contain Atlas path. 
	/// \param action parameter contain Action type object to call on Asynchronously loading complete.
	private IEnumerator<float> LoadAsyncAtlas(string atlasPath, Action<Atlas> action)
	{
		ResourceRequest request = Resources.LoadAsync<Atlas>(atlasPath);

		while(!request.isDone)
		{
			yield return 0;
		}

		if(request.asset != null)
		{
			action(request.asset as Atlas);
		}
	}

	/// <summary>
	/// This method is used to release an Atlas from AtlasManager and clean up that atlas when it is no longer in use.
	/// </summary>
	/// \param atlasPath parameter contain Atlas path or name that needs to be remove from AtlasManager.
	public void RemoveAtlas(string atlasPath)
	{
		if(_atlasesInUse.ContainsKey(atlasPath))
		{
			if(_atlasesInUse[atlasPath] == null)
			{
				_atlasesInUse.Remove(atlasPath);
				_atlasLocks.Remove(atlasPath);
				return;
			}

			--_atlasLocks[atlasPath];
			if(_atlasLocks[atlasPath] <= 0)
			{
				Atlas delAtlas = this._atlasesInUse[atlasPath];
				_atlasesInUse.Remove(atlasPath);
				_atlasLocks.Remove(atlasPath);
				delAtlas.DestroyAtlas();
			}
		}
	}

	/// <summary>
	/// Sets the singleton instance.
	/// </summary>
	void Awake()
	{
		//If instance not set then set it.
		if(Instance == null)
		{
			Instance = this;
		}
	}
}
/// @}
