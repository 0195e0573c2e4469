/*
 * Loads a named atlas through AtlasManager when the object is enabled, fills the listed Images
 * with sprites from it, and releases the atlas on disable. The _isLoaded flag keeps enable and
 * disable pairs balanced. atlasLoadedAction fires after the images are assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityToolbag;

public class UIAtlasLoader : MonoBehaviour
{

	private bool _isLoaded;
	public Action atlasLoadedAction;

	[Serializable]
	public class ImageListContainer
	{
		public string imagesName;
		public List<Image> imageList = new List<Image>();
	}

	[Serializable]
	public class ImageContainer
	{
		public Image image;
		public string imageName;
	}

	public Atlas panelAtlas;
	public string atlasPath;

	[Reorderable]
	public List<ImageContainer> images = new List<ImageContainer>();

	[Reorderable]
	public List<ImageListContainer> imagesList = new List<ImageListContainer>();

	public virtual void LoadAtlas()
	{
		var loadedAtlas = AtlasManager.Instance.LoadAtlasAtPath(atlasPath);
		InstantiateAtlas (loadedAtlas);
	}

	public void InstantiateAtlas(Atlas atlas)
	{
		panelAtlas = atlas;

		AssignImages();
		_isLoaded = true;
		if (atlasLoadedAction != null)
			atlasLoadedAction ();
	}

	public void AssignImages()
	{
		if (panelAtlas != null) {
			// Each single image gets its own sprite name, while every image in a list group shares
			// that group's one name.
			for (int i = 0; i < images.Count; i++) {
				panelAtlas.AssignSprite (images [i].image, images [i].imageName);
			}
			for (int i = 0; i < imagesList.Count; i++) {
				for (int j = 0; j < imagesList [i].imageList.Count; j++) {
					panelAtlas.AssignSprite (imagesList [i].imageList [j], imagesList [i].imagesName);
				}
			
			}

		}
	}

	public virtual void UnloadAtlas()
	{
		if (panelAtlas != null)
		{
			AtlasManager.Instance.RemoveAtlas(atlasPath);
			panelAtlas = null;
		}
	}

	void OnEnable()
	{
		if (!_isLoaded)
		{
			LoadAtlas();
		}
	}

	void OnDisable()
	{
		// Only a completed load is released, and clearing the flag lets the next OnEnable load
		// again.
		if (_isLoaded)
		{
			UnloadAtlas();
			_isLoaded = false;
		}
	}
}
