/*
 * Stores the chosen character outfit (cloth colour name) as a shared object saved with Easy Save 2
 * under "CharacterConfigurationData". Instance loads the saved copy on first use, or starts empty.
 * The setter saves the whole object immediately.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CharacterConfigurationData
    {
        private const string SaveKey = "CharacterConfigurationData";

        private static CharacterConfigurationData _instance;

        private string _clothColorName = string.Empty;

        public static CharacterConfigurationData Instance
        {
            get
            {
                if (_instance == null)
                {
                    if (!ES2.initialised)
                    {
                        ES2.Init();
                    }
                    if (ES2.Exists(SaveKey))
                    {
                        _instance = ES2.Load<CharacterConfigurationData>(SaveKey);
                    }
                }
                if (_instance == null)
                {
                    _instance = new CharacterConfigurationData();
                }
                return _instance;
            }
        }

        public string ClothColorName
        {
            get
            {
                return _clothColorName;
            }
            set
            {
                _clothColorName = value;
                ES2.Save<CharacterConfigurationData>(this, SaveKey);
            }
        }

        /// <summary>
        /// Tells a stored choice from the empty default, since Instance never returns null.
        /// </summary>
        public bool IsDataSaved()
        {
            return ES2.Exists(SaveKey);
        }
    }
}
