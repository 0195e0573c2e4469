/*
 * Drives the host setup screen for an online match: round time and starting money step through
 * wrapping ranges, and the map is chosen by number before a room is created. Awake reads the
 * maximums and defaults from UpdateChecker and sets up the sliders. OnEnable loads the shared
 * atlas, shows the mode chosen on the online mode select panel, and refreshes the host name and
 * map. OnDisable releases the map image and the atlas. The map choice is written to
 * GameManager.Instance.Mazename. Round time and money are copied into the gameplay DataManager
 * when Create is pressed.
 */
using com.ixnenor.mazemilitia.Networking;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
    public class OnlineGameDataSetPanel : MonoBehaviour
    {
        [Header("ONLINE Gamedata Set UI")]
        public Text[] AllText;
        public Slider[] AllSlider;
        [Space]
        public Image ModeImage;
        public Text SelectedModeText;
        public Image SelectedMapImage;
        public Text MapNameText;
        public Text hostname;

        /// <summary>
        /// Awake overwrites the maximum and current values from UpdateChecker, while the minimums
        /// keep these literals.
        /// </summary>
        private int _minroundtime = 5, _maxroundtime = 10, _currentroundtime = 5;
        /// <summary>
        /// Starting money steps by 1000 in both directions.
        /// </summary>
        private int _minstartingmoney = 3000, _maxstartingmoney = 16000, _currentstartingmoney = 3000, _incrementStartingMoney = 1000;
        /// <summary>
        /// A one-based map number, matching the cases in MapSelectButtons(int).
        /// </summary>
        private int _mapValue = 1;
        /// <summary>
        /// The atlas is loaded on every enable and removed by the same path in OnDisable.
        /// </summary>
        private Atlas gameDataLoad;

        private void Awake()
        {
            FillDefaultValuesInAwake();
        }

        private void OnEnable()
        {
            Analytics.LogScreenView("OnlineCreate");
            gameDataLoad = AtlasManager.Instance.LoadAtlasAtPath("GUI/MultiPlayer/CommonUI");
            SelectedModeText.text = " " + UIManager.Instance.online_ModeSelectPanel.CurrentGamemode;
            gameDataLoad.AssignSprite(ModeImage, UIManager.Instance.online_ModeSelectPanel.CurrentGamemode);
            FillDefaultValues();
        }

        private void OnDisable()
        {
            MainMenuManager.Instance.UnloadResourceImage(SelectedMapImage);
            AtlasManager.Instance.RemoveAtlas("GUI/MultiPlayer/CommonUI");
        }

        public void EnableInUi()
        {
            gameObject.SetActive(true);
            MainMenuManager.Instance.SetBackButtonPressEvent(() =>
            {
                DisableInUi();
            }, true);
        }

        public void DisableInUi()
        {
            UIManager.Instance.online_ModeSelectPanel.EnableInUi();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Steps forward and wraps to the minimum past the maximum. With a maximum of 10, round
        /// time 10 becomes 11 and wraps to 5. Money 16000 becomes 17000 and wraps to 3000. Unknown
        /// names are ignored.
        /// </summary>
        public void OnNextButtonClicked(string name)
        {
            switch (name)
            {
                case "roundtime":
                    _currentroundtime++;
                    if (_currentroundtime > _maxroundtime)
                    {
                        _currentroundtime = _minroundtime;
                    }
                    AllText[0].text = _currentroundtime + "/" + _maxroundtime;
                    AllSlider[0].value = _currentroundtime;
                    break;
                case "startingmoney":
                    _currentstartingmoney += _incrementStartingMoney;
                    if (_currentstartingmoney > _maxstartingmoney)
                    {
                        _currentstartingmoney = _minstartingmoney;
                    }
                    AllText[1].text = _currentstartingmoney + "/" + _maxstartingmoney;
                    AllSlider[1].value = _currentstartingmoney;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// The mirror of OnNextButtonClicked: round time 5 becomes 4, which is below 5, so it wraps
        /// to the maximum.
        /// </summary>
        public void OnPreviousButtonClicked(string name)
        {
            switch (name)
            {
                case "roundtime":
                    _currentroundtime--;
                    if (_currentroundtime < _minroundtime)
                    {
                        _currentroundtime = _maxroundtime;
                    }
                    AllText[0].text = _currentroundtime + "/" + _maxroundtime;
                    AllSlider[0].value = _currentroundtime;
                    break;
                case "startingmoney":
                    _currentstartingmoney -= _incrementStartingMoney;
                    if (_currentstartingmoney < _minstartingmoney)
                    {
                        _currentstartingmoney = _maxstartingmoney;
                    }
                    AllText[1].text = _currentstartingmoney + "/" + _maxstartingmoney;
                    AllSlider[1].value = _currentstartingmoney;
                    break;
                default: break;

            }
        }


        public void OnCreateButtonClicked()
        {
            // The chosen values are copied before the connectivity check, so they are stored even
            // when the offline popup is shown.
            FillGameInitializationData();
            // Connectivity here is the Android Wi-Fi check or the data connection check, rather
            // than IsDeviceConnectedToNetwork.
            if (InternetConnectionChecker.Instance.IsWifiConnectedForAndroid() || InternetConnectionChecker.IsDataConnectionOn())
            {
                // this is private match ..ROOM is created directly..
                if (GameManager.Instance.roomtype == RoomType.Private)
                {
                    NetworkManager.Instance.CreatePrivateRoom();
                    MainMenuManager.Instance.EnableBackButton(false);
                }
                else
                {
                    // this is PUBLIC match..ROOM is first searched if not found then created at the end by system..
                    NetworkManager.Instance.CreatePublicRoom();
                }
            }
            else
            {
                StartGameUI.Instance.ShowInternetPopup(null, false, false, "Make Sure You Are Connected To The Internet.");
            }
            // The map selection is logged whether or not a room request was sent.
            Analytics.LogItemSelection("MapSelection", (int)GameManager.Instance.mazeType);
        }

        /// <summary>
        /// In SurvivalMatch, a map listed in notAllowedMapInSurvival is skipped by stepping again
        /// in the same direction. For example, with map 3 disallowed, stepping +1 from 2 lands on 3
        /// and moves on to 4.
        /// </summary>
        private void SetCorrectMapNumber(int number)
        {
            if (GameModeManager.Instance.gameMode == GameMode.SurvivalMatch && torrelio.ui.mazemilitia.DataManager.Instance.notAllowedMapInSurvival.Contains(_mapValue))
            {
                SetMapNumber(number);
            }
        }

        private void SetMapNumber(int number)
        {
            // Wraps within 1..totalMaps. With 8 maps, 8 plus 1 gives 9 and becomes 1, and 1 minus
            // 1 gives 0 and becomes 8. Out-of-range values go to the opposite end, not to a
            // remainder.
            _mapValue += number;
            if (_mapValue > torrelio.ui.mazemilitia.DataManager.Instance.totalMaps)
            {
                _mapValue = 1;
            }
            else if (_mapValue < 1)
            {
                _mapValue = torrelio.ui.mazemilitia.DataManager.Instance.totalMaps;
            }
            SetCorrectMapNumber(number);
        }

        /// <summary>
        /// Adds number to the map value, applies wrapping and the survival skip, and then shows the
        /// resulting map.
        /// </summary>
        public void PlusMapNumber(int number)
        {
            SetMapNumber(number);
            MapSelectButtons(_mapValue);
        }

        /// <summary>
        /// Numbers 1 to 8 select a map name, and any other value leaves the current map unchanged.
        /// </summary>
        public void MapSelectButtons(int ClickedButton)
        {
            switch (ClickedButton)
            {
                case 1:
                    MapSelectButtons("CANYON", false);
                    break;
                case 2:
                    MapSelectButtons("DESERT", false);
                    break;
                case 3:
                    MapSelectButtons("FOREST", false);
                    break;
                case 4:
                    MapSelectButtons("INDUSTRY", false);
                    break;
                case 5:
                    MapSelectButtons("SNOW", false);
                    break;
                case 6:
                    MapSelectButtons("MILITARY", false);
                    break;
                case 7:
                    MapSelectButtons("ARABIC", false);
                    break;
                case 8:
                    MapSelectButtons("WAREHOUSE", false);
                    break;
            }
        }


        /// <summary>
        /// When isReceived is false, an uppercase name is turned into a maze name, such as "CANYON"
        /// to "CanyonMaze". When it is true, the given name is stored as is.
        /// </summary>
        public void MapSelectButtons(string ClickedButton, bool isReceived)
        {
            // The previous map sprite is released before the new one is loaded.
            MainMenuManager.Instance.UnloadResourceImage(SelectedMapImage);
            MainMenuManager.Instance.LoadSprite(SelectedMapImage, "MapImage/" + ClickedButton);
            // The image and label are set before the empty check, so an empty name still updates
            // them but leaves Mazename untouched.
            MapNameText.text = string.Empty + ClickedButton + " MAP";

            if (string.IsNullOrEmpty(ClickedButton))
                return;

            string tempMazeName = ClickedButton;
            if (!isReceived)
            {
                // Example: "DESERT" becomes "desert", then "Desert", and finally "DesertMaze".
                char[] a = ClickedButton.ToLower().ToCharArray();
                a[0] = char.ToUpper(a[0]);
                tempMazeName = new string(a) + "Maze";
            }
            else
            {
                ClickedButton = ClickedButton.Substring(0, ClickedButton.Length - 4).ToUpper();
            }

            GameManager.Instance.Mazename = tempMazeName;
        }

        private void FillDefaultValuesInAwake()
        {
            _maxroundtime = UpdateChecker.Instance.RoundTimeOnline;
            _maxstartingmoney = UpdateChecker.Instance.MissionCoins;
            _currentstartingmoney = UpdateChecker.Instance.DefaultMissionCoins;
            _currentroundtime = UpdateChecker.Instance.DefaultRoundTime;
            _mapValue = UpdateChecker.Instance.DefaultMap;
            // A default map that is disallowed in survival is moved forward to the next allowed
            // map.
            SetCorrectMapNumber(1);
            AllText[0].text = _currentroundtime + "/" + _maxroundtime + " min";
            AllText[1].text = _currentstartingmoney + "/" + _maxstartingmoney;

            // The slider ranges come from the same minimum and maximum values, so the stepped
            // values always fit on the sliders.
            AllSlider[0].minValue = _minroundtime;
            AllSlider[1].minValue = _minstartingmoney;
            AllSlider[0].maxValue = _maxroundtime;
            AllSlider[1].maxValue = _maxstartingmoney;
            AllSlider[0].value = _currentroundtime;
            AllSlider[1].value = _currentstartingmoney;
        }
        private void FillDefaultValues()
        {
            // Split(null) splits on whitespace, and only the first word is uppercased. For
            // example, "ace runner" gives "ACE's Host".
            string[] name = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName.Split(null);
            hostname.text = name[0].ToUpper() + "'s Host";
            // Refreshes the map image and Mazename from the current map number on every enable.
            MapSelectButtons(_mapValue);
        }

        private void FillGameInitializationData()
        {
            // The same first word of the profile name becomes the broadcast game name.
            string[] name = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName.Split(null);
            Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.broadcastData.gameName = name[0];
            Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.MissionCredits = _currentstartingmoney;
            Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.RoundTime = _currentroundtime;
        }
    }
}
