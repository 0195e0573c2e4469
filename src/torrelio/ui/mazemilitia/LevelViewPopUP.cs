/*
 * Fills a level summary each time the object is enabled: the medal for the current level, labels
 * for the current and next level, and experience progress as a slider and an "X/Y EXP" text, all
 * read from DataManager. Disabling it removes the medal atlas again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
    public class LevelViewPopUP : MonoBehaviour
    {
        public Text[] levelViewTexts;
        public Slider levelSlider;
        public Image MedalImage;
        private Atlas medalSpritesAtlas;

        private void OnEnable()
        {
            medalSpritesAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(DataManager.Instance.Gamedata.Level));
            medalSpritesAtlas.AssignSprite(MedalImage, DataManager.Instance.Gamedata.Level.ToString());
            levelViewTexts[0].text = "Level " + DataManager.Instance.Gamedata.Level;
            levelViewTexts[1].text = "Level " + (DataManager.Instance.Gamedata.Level + 1);
            // The slider and the EXP text share LevelUpValues[Level] as their target; at 120
            // experience with a target of 300, the text reads " 120/300 EXP".
            levelSlider.maxValue = DataManager.Instance.LevelUpValues[DataManager.Instance.Gamedata.Level];
            levelSlider.value = DataManager.Instance.Gamedata.Experience;
            levelViewTexts[2].text = string.Format(" {0}/{1} EXP", DataManager.Instance.Gamedata.Experience, DataManager.Instance.LevelUpValues[DataManager.Instance.Gamedata.Level]);
            levelViewTexts[3].text = "Level " + DataManager.Instance.Gamedata.Level;
        }



        private void OnDisable()
        {
            AtlasManager.Instance.RemoveAtlas("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(DataManager.Instance.Gamedata.Level));
        }
    }
}
