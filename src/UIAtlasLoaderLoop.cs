/*
 * Fills the Images of every child under a parent from one or more atlases, choosing the atlas for
 * indexed names by the child's sibling index. Atlases are loaded from AtlasManager on every
 * enable, and images are assigned only after all of them are loaded. Each loaded atlas is removed
 * again on disable.
 */
using System;
using System.Collections.Generic;
using UnityToolbag;
using UnityEngine;
using UnityEngine.UI;

public class UIAtlasLoaderLoop : MonoBehaviour
{
	[Serializable]
	public class AtlasContainer
	{
		public string atlasPath;
		public Atlas panelAtlas;
		public int minIndex;
		public int maxIndex;
	}

	[Serializable]
	public class IndexImagenamePair
	{
		public int panelAtlasIndex;		//	Set this if the image you want to get sprite from is of a different Atlas
		public int index;
		public string imageName;
		public bool appendIndexToName;	//	Turn this on only if you wish to append the indexOfChild in the hierarchy to the mentioned imageName		
	}

	[Serializable]
	public class ImageIndexHierarchyContainer
	{
		public Transform parent;
		public int panelAtlasIndex;
		public string childImageName;
		[Reorderable]public List<IndexImagenamePair> IndexImagenamePairs = new List<IndexImagenamePair>();
	}

	[Reorderable]
	public List<AtlasContainer> atlases = new List<AtlasContainer>();
	public ImageIndexHierarchyContainer imageindexHierarchy = new ImageIndexHierarchyContainer ();

	/// <summary>
	/// Returns the first atlas whose inclusive min..max range holds the index, else 0. Example:
	/// with ranges 0..9 and 10..19, index 12 gives 1 and index 25 gives 0.
	/// </summary>
	public int GetAtlasIndex(int indexOfChild)
	{
		for (int i = 0; i < atlases.Count; i++)
		{
			if(indexOfChild >= atlases[i].minIndex && indexOfChild <= atlases[i].maxIndex)
			{
				return i;
			}
		}

		return 0;
	}

	public virtual void LoadAtlas()
	{
		foreach (var atlas in atlases)
		{
			atlas.panelAtlas = AtlasManager.Instance.LoadAtlasAtPath(atlas.atlasPath);
		}
		
		AssignImages();
	}

	public void AssignImages()
	{
		if (atlases.Count > 0) {
			foreach (Transform child in imageindexHierarchy.parent)
			{
				int indexOfChild = child.GetSiblingIndex ();
				
				// The child itself takes childImageName from the atlas at panelAtlasIndex.
				atlases [imageindexHierarchy.panelAtlasIndex].panelAtlas.AssignSprite (child.GetComponent<Image> (), imageindexHierarchy.childImageName);
				
				//	Assign other sprites 
				List<IndexImagenamePair> pairs = imageindexHierarchy.IndexImagenamePairs;
				
				for (int i =0; i < pairs.Count; i++) {
					string appendedName = pairs[i].imageName;
					int atlasToLookIn = pairs[i].panelAtlasIndex;
					
					// With appending, a pair named "Icon" on sibling 3 looks up "Icon3" in the
					// atlas whose range covers 3, ignoring the pair's own panelAtlasIndex.
					if (pairs [i].appendIndexToName)
					{
						appendedName += indexOfChild;
						atlasToLookIn = GetAtlasIndex(indexOfChild);
					}
					
					// index picks a grandchild by its position under the current child.
					atlases [atlasToLookIn].panelAtlas.AssignSprite (child.GetChild (pairs [i].index).GetComponent<Image> (), appendedName);
				}
			}
		}
	}

	public virtual void UnloadAtlas()
	{
		if (atlases.Count > 0)
		{
			for(int i = 0; i < atlases.Count; i++)
			{
				if (atlases[i] != null && atlases[i].panelAtlas != null)
				{
					AtlasManager.Instance.RemoveAtlas(atlases[i].atlasPath);
					atlases[i].panelAtlas = null;
				}
			}
		}
	}

	void OnEnable()
	{
		LoadAtlas();
	}

	void OnDisable()
	{
		UnloadAtlas();
	}
}
