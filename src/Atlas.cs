/*
 * Maps sprite names to sprites from a serialized list, assigns them to UI Images, and remembers
 * each Image it fills and each texture it hands out. CleanUp clears the sprite on every remembered
 * Image, unloads every remembered texture through Resources.UnloadAsset and empties all
 * collections. DestroyAtlas runs CleanUp and then destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// \ingroup Gameplaycode
/// @{
public class Atlas : MonoBehaviour
{
	private List<Texture> m_assets = new List<Texture>();
	/// <summary>
	/// Images whose sprite CleanUp sets to null; only SetSprite and RegisterImageForLoadedSprite
	/// add to this list.
	/// </summary>
	private List<Image> m_atlasReferences = new List<Image>();
	public List<SpritePair> m_spritesList = new List<SpritePair>();
	private Dictionary<string, Sprite> m_atlasSprites = new Dictionary<string, Sprite>();

	/// <summary>
	/// Builds the name lookup from m_spritesList; a duplicate name makes Dictionary.Add throw.
	/// </summary>
	private void Awake()
	{
		m_atlasReferences = new List<Image>();
		m_atlasSprites = new Dictionary<string, Sprite>();
		foreach (SpritePair pair in m_spritesList)
			m_atlasSprites.Add(pair.m_spriteName, pair.m_sprite);
	}

	/// <summary>
	/// Returns null for an unknown name, so SetSprite then leaves the Image with no sprite.
	/// </summary>
	public Sprite GetSprite(string zSpriteName)
	{
		Sprite sprite = null;
		if (m_atlasSprites.ContainsKey(zSpriteName))
			sprite = m_atlasSprites[zSpriteName];
		return sprite;
	}

	/// <summary>
	/// Records the texture for unloading but not the caller's Image, so CleanUp will not null that
	/// Image's sprite.
	/// </summary>
	public Sprite GetSpriteImageRegistrationNotRequired(string zSpriteName)
	{
		Sprite sprite = GetSprite(zSpriteName);
		if (sprite != null)
		{
			if (m_assets.Contains(sprite.texture) == false)
				m_assets.Add(sprite.texture);
		}
		return sprite;
	}

	public void AssignSprite(Image zImage, string zSpriteName)
	{
		SetSprite(zImage, zSpriteName);
	}

	public void RegisterImageForLoadedSprite(Image zImage)
	{
		if (m_atlasReferences.Contains(zImage) == false)
			m_atlasReferences.Add(zImage);

		if (m_assets.Contains(zImage.mainTexture) == false)
			m_assets.Add(zImage.mainTexture);
	}

	public void SetSprite(Image zImage, string zSpriteName)
	{
		if (m_atlasReferences.Contains(zImage) == false)
			m_atlasReferences.Add(zImage);

		Sprite sprite = GetSprite(zSpriteName);
		zImage.sprite = sprite;

		// Reads mainTexture after the sprite is assigned, so the new sprite's texture is the one
		// recorded.
		if (m_assets.Contains(zImage.mainTexture) == false)
			m_assets.Add(zImage.mainTexture);
	}

	public void RemoveSprite(Image zImage)
	{
		DeleteSprite(zImage);
	}

	public void DeleteSprite(Image zImage)
	{
		if (m_atlasReferences.Contains(zImage))
		{
			m_atlasReferences.Remove(zImage);
			zImage.sprite = null;
		}
	}

	public void CleanUp()
	{
		for (int i = 0; i < m_atlasReferences.Count; ++i)
		{
			Image img = m_atlasReferences[i];
			if (img != null)
				img.sprite = null;
		}

		m_atlasReferences.Clear();
		m_spritesList.Clear();
		m_atlasSprites.Clear();

		for (int i = 0; i < m_assets.Count; ++i)
		{
			Resources.UnloadAsset(m_assets[i]);
			m_assets[i] = null;
		}

		m_assets.Clear();
	}

	public void DestroyAtlas()
	{
		// The GameObject is read before CleanUp so Destroy still has it afterwards.
		GameObject go = this.gameObject;

		CleanUp();

		Destroy(go);
	}

	[System.Serializable]
	public class SpritePair
	{
		public string m_spriteName;
		public Sprite m_sprite;
	}
}
/// @}
