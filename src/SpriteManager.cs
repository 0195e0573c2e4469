/*
 * Keeps a use count for each sprite loaded from Resources by path, and records which UI Image
 * shows which path. Callers either assign through AssignSpriteFromPath or load directly with
 * LoadSpriteAtPath. Each load must later be matched by RemoveSprite, which unloads the texture
 * when the count for its path reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class SpriteManager : MonoBehaviour
{
	public static SpriteManager Instance;
	public bool dontDestroyOnLoad=true;

	/// <summary>
	/// Both dictionaries share the same keys: the cached sprite, and how many holders currently use
	/// it.
	/// </summary>
	private Dictionary<string, Sprite> _spritesInUse = new Dictionary<string, Sprite>();
	private Dictionary<string, int> _spriteLocks = new Dictionary<string, int>();

	public List<SpriteData> spriteDatas = new List<SpriteData>();

	/// <summary>
	/// A cached path gets its count raised. An uncached path is loaded with count 1, even when
	/// Resources returns null; in that case the next call for the path drops the entry and returns
	/// null.
	/// </summary>
	public Sprite LoadSpriteAtPath(string spritePath)
	{
		if (_spritesInUse.ContainsKey(spritePath))
		{
			if (_spritesInUse[spritePath] != null)
			{
				_spriteLocks[spritePath]++;
				return _spritesInUse[spritePath];
			}
			else
			{
				_spriteLocks.Remove(spritePath);
				_spritesInUse.Remove(spritePath);
				return null;
			}
		}
		else
		{
			var sprite = Resources.Load<Sprite>(spritePath);
			_spritesInUse.Add(spritePath, sprite);
			_spriteLocks.Add(spritePath, 1);
		}
		return _spritesInUse[spritePath];
	}

	public void AssignSpriteFromPath(Image img, string path)
	{
		var searcher = new SpriteData { img = img };
		// SpriteData equality compares only the Image, so this finds the record for img whatever
		// its path.
		var found_at = spriteDatas.IndexOf(searcher);
		if (found_at == -1)
		{
			img.sprite = LoadSpriteAtPath(path);
			searcher.spritePath = path;
			spriteDatas.Add(searcher);
		}
		else
		{
			// The old path is released only when no other record uses it; otherwise its count
			// stays as it is.
			bool isShared = false;
			for (int i = 0; i < spriteDatas.Count; i++)
			{
				if (found_at != i)
				{
					if (spriteDatas[i].spritePath == spriteDatas[found_at].spritePath)
					{
						isShared = true;
						break;
					}
				}
			}
			if (!isShared)
			{
				RemoveSprite(spriteDatas[found_at].spritePath);
			}
			img.sprite = LoadSpriteAtPath(path);
			searcher.spritePath = path;
			spriteDatas[found_at] = searcher;
		}
	}

	/// <summary>
	/// Unloads the image sprite.Use if image is no more active. Call only once per image!
	/// </summary>
	/// <param name="image"></param>
	public void UnloadImageSprite(Image image)
	{
		var searcher = new SpriteData { img = image };
		var found_at = spriteDatas.IndexOf(searcher);
		if (found_at != -1)
		{
			searcher = spriteDatas[found_at];
			searcher.img.sprite = null;
			RemoveSprite(searcher.spritePath);
			spriteDatas.Remove(searcher);
		}
	}

	public void RemoveSprite(string spritePath)
	{
		if (_spritesInUse.ContainsKey(spritePath))
		{
			if (_spritesInUse[spritePath] == null)
			{
				_spritesInUse.Remove(spritePath);
				_spriteLocks.Remove(spritePath);
			}
			else
			{
				// Example: two loads give count 2; the first remove leaves 1, and the second
				// reaches 0 and unloads the texture.
				_spriteLocks[spritePath]--;
				if (_spriteLocks[spritePath] <= 0)
				{
					var sprite = _spritesInUse[spritePath];
					_spritesInUse.Remove(spritePath);
					_spriteLocks.Remove(spritePath);
					Resources.UnloadAsset(sprite.texture);
				}
			}
		}
	}

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	[Serializable]
	public struct SpriteData : IEquatable<SpriteData>
	{
		public string spritePath;
		public Image img;

		public bool Equals(SpriteData other)
		{
			return other.img == img;
		}
	}
}
