using UnityEngine;

public class UIAtlasLoaderLoopExtended : UIAtlasLoaderLoop
{
	public UIAtlasLoaderLoop UiAtlasLoaderLoop;

	public override void LoadAtlas ()
	{
		//	If the atlas loader exists and it has an atlas assigned, don't bother loading the atlas
		//	instead use this instruction
		if(UiAtlasLoaderLoop != null && UiAtlasLoaderLoop.gameObject.activeInHierarchy && UiAtlasLoaderLoop.atlases.Count > 0)
		{
			atlases = UiAtlasLoaderLoop.atlases.ConvertAll(a => new AtlasContainer { atlasPath = a.atlasPath, panelAtlas = AtlasManager.Instance.LoadAtlasAtPath(a.atlasPath), minIndex = a.minIndex, maxIndex = a.maxIndex });
			AssignImages();
		}
		else
		{
			base.LoadAtlas ();
		}
	}
}
