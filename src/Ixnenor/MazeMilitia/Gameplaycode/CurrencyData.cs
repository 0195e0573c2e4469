/*
 * The player's game dollars as a shared object saved with Easy Save 2 under "CurrencyData".
 * Instance loads the saved copy on first use, or starts at zero; the setter saves at once.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CurrencyData
    {
        private const string SaveKey = "CurrencyData";

        private static CurrencyData _instance;

        private int _gameDollars;

        public static CurrencyData Instance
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
                        _instance = ES2.Load<CurrencyData>(SaveKey);
                    }
                }
                if (_instance == null)
                {
                    _instance = new CurrencyData();
                }
                return _instance;
            }
        }

        public int GameDollars
        {
            get
            {
                return _gameDollars;
            }
            set
            {
                _gameDollars = value;
                ES2.Save<CurrencyData>(this, SaveKey);
            }
        }
    }
}
