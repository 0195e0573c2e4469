using UnityEngine;

public class UIAtlasLoaderExtended : UIAtlasLoader
{

	public UIAtlasLoader AtlasLoader;
	public bool unloadOnDisable = true;

	public override void LoadAtlas ()
	{
		//	If the atlas loader exists and it has an atlas assigned, don't bother loading the atlas
		//	instead use this instruction
		if(AtlasLoader != null && AtlasLoader.gameObject.activeInHierarchy && AtlasLoader.panelAtlas != null)
		{
			panelAtlas = AtlasLoader.panelAtlas;
			atlasPath = AtlasLoader.atlasPath;
			AssignImages();
		}
		else
		{
			base.LoadAtlas ();
		}
	}

	public override void UnloadAtlas ()
	{
		if (unloadOnDisable)
			base.UnloadAtlas ();
	}
}
