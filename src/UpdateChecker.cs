/*
 * Holds game tuning values from Firebase Remote Config and decides at startup whether to ask for
 * an app update. GetRemoteData must run first: it registers in-app defaults, starts a fetch and
 * sets remoteValueInitiliazed. When the fetch settles, FetchComplete raises remoteValuesFetched
 * and, on success, activates the fetched values. Each property reads its key on every access and
 * returns a hard-coded fallback if the read throws. CheckForUpdatedVersion waits for the flag,
 * then either shows the update popup or goes on with the player prefab, Facebook init or the main
 * menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using System;
using System.Globalization;
using MovementEffects;

public class UpdateChecker : MonoBehaviour
{
	/// <summary>
	/// Only the first Awake sets this; later instances leave it pointing at the first one.
	/// </summary>
	public static UpdateChecker Instance;
    /// <summary>
    /// True once defaults are registered and a fetch has been started, not once the fetch has
    /// finished.
    /// </summary>
    public bool remoteValueInitiliazed;
    /// <summary>
    /// FetchComplete calls the subscribers when the last fetch succeeded, just after the fetched
    /// values are activated.
    /// </summary>
    public Action remoteValuesFetched;
    /// <summary>
    /// Maps each key to its default value, all stored as strings; Dictionary.Add throws if
    /// InitializeFirebaseRemoteConfig fills it a second time, because the keys already exist.
    /// </summary>
    public Dictionary<string, object> defaults = new Dictionary<string, object>();
    void Awake()
	{
        if(Instance==null)
        {
		    Instance = this;
        }
    }

    /// <summary>
    /// The value is read on every access and never cached; if the read throws, the fallback "1.0"
    /// is returned, which matches the registered default.
    /// </summary>
    public string UpdatedVersion
    {
			get{
				try{
            			ConfigValue value =  FirebaseRemoteConfig.GetValue("version_update");
            			return value.StringValue;
					}
						catch{
							return "1.0";
						}
    		}
    }

    /// <summary>
    /// LongValue is narrowed to int; the fallback 2880 matches the registered default.
    /// </summary>
    public int CognitoSyncTime
    {
			get{
					try{
            		ConfigValue value =  FirebaseRemoteConfig.GetValue("cognitoSyncTime");
            		return (int)value.LongValue;
				}
				catch{
					return 2880;
				}
    	}
    }

    /// <summary>
    /// A feed entry with five fields separated by '|': title, description, button text, link and a
    /// trailing two-digit field.
    /// </summary>
    public string FeedPage1Links
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("feedPage1Links");
            	return value.StringValue;
				}
						catch{
							return "#MazeMilitia Highlights|Have a walkthrough towards remarkable features of Maze Militia.|Grasp it!|https://www.game-site.example/highlights/|00";
						}
		}
    }

    public string FeedPage2Links
    {
		get{
					try{
            		ConfigValue value =  FirebaseRemoteConfig.GetValue("feedPage2Links");
            		return value.StringValue;
					}
						catch{
							return "Play With Friends|Learn LAN and Online Multiplayer Connectivity.|Watch|https://www.youtube.com/watch?v=FrQ1noMhWPo|11";
						}
		}
    }

    public string FeedPage3Links
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("feedPage3Links");
            	return value.StringValue;
				}
						catch{
							return "Tips and Strategies|Know tactical ideas to head towards victory.|Grab It!|https://www.game-site.example/tips-and-strategies/|00";
						}
		}
    }

    public string FeedPage4Links
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("feedPage4Links");
            	return value.StringValue;
				}
						catch{
							return "Upcoming Dynamics|Discover the forthcoming innovative updates.|Know it!|https://www.game-site.example/upcoming-dynamics/|00";
						}
		}
    }

    public int AdOnExit
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("adOnExit");
            	return (int)value.LongValue;
				}
						catch{
							return 0;
						}
        }
    }

    /// <summary>
    /// Reads quickMaxPlayers1, not quickMaxPlayers; its registered default and its fallback are
    /// both 6.
    /// </summary>
    public int QuickPlayMaxPlayers
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("quickMaxPlayers1");
            	return (int)value.LongValue;
				}
						catch{
							return 6;
						}
		}
    }

    /// <summary>
    /// The fallback here is 1, while the registered default for quickPlayRoundTime is "5", so the
    /// result depends on whether the read throws.
    /// </summary>
    public int QuickPlayRoundTime
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("quickPlayRoundTime");
            	return (int)value.LongValue;
				}
						catch{
							return 1;
						}
		}
    }

    public int DefaultRoundTime
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("defaultRoundTime");
            	return (int)value.LongValue;
				}
						catch{
							return 5;
						}
		}
    }

    public int RoundTimeOnline
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("roundTimeOnline");
            	return (int)value.LongValue;
				}
						catch{
							return 5;
						}
		}
    }

    public int RoundTimeOffline
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("roundTimeOffline");
            	return (int)value.LongValue;
				}
						catch{
							return 10;
						}
		}
    }

    public int DefaultMap
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("defaultMap");
            	return (int)value.LongValue;
				}
						catch{
							return 1;
						}
		}
    }

    /// <summary>
    /// Comma-separated map numbers; the default order is 1 through 8.
    /// </summary>
    public string QuickPlayMapSequence
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("quickPlayMapSeq");
            	return value.StringValue;
				}
						catch{
							  return "1,2,3,4,5,6,7,8";
						}
		}
    }

    public int MaxGrenade
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("maxGrenade");
            	return (int)value.LongValue;
				}
						catch{
							return 5;
						}
		}
    }

    public int MaxRemoter
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("maxRemoter");
            	return (int)value.LongValue;
				}
						catch{
						return 3;	
						}
		}
    }

    public int MaxMedKit
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("maxMedKits");
            	return (int)value.LongValue;
				}
						catch{
							return 1;
						}
		}
    }

    /// <summary>
    /// Returns 0 if the read throws, while the registered default is "100"; InitGold follows the
    /// same pattern with 0 and "20".
    /// </summary>
    public int InitCash
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("initCash");
            	return (int)value.LongValue;
				}
						catch{
							return 0;
						}
		}
    }

    public int InitGold
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("initGold");
            	return (int)value.LongValue;
				}
						catch{
							return 0;
						}
		}
    }

    public int MissionCoins
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("missionCoins");
            	return (int)value.LongValue;
				}
						catch{
							return 16000;
						}
		}
    }

    public int DefaultMissionCoins
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("defaultMissionCoins");
            	return (int)value.LongValue;
				}
						catch{
							return 8000;
						}
		}
    }

    /// <summary>
    /// The fallback 30 matches the hideRoomBefore default.
    /// </summary>
    public int HideRoomBeforeSeconds
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("hideRoomBefore");
            	return (int)value.LongValue;
				}
						catch{
							return 30;
						}
		}
    }

    public int VideoWatchCountForSync
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("cognitoVideoSync");
            	return (int)value.LongValue;
				}
						catch{
							return 5;
						}
        }
    }

    public string PlayRequestText
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("playRequestText");
            	return value.StringValue;
				}
						catch{
							return "sent you a play request";
						}
		}
    }

    /// <summary>
    /// The key is spelled playChallangeText and must match the defaults entry and the remote key
    /// exactly.
    /// </summary>
    public string PlayChallengeText
    {
			get{
				try{
            	ConfigValue value =  FirebaseRemoteConfig.GetValue("playChallangeText");
            	return value.StringValue;
				}
						catch{
							return "Challange you to Play!";
						}
		}
    }

    /// <summary>
    /// Call only once: it fills defaults and registers them with SetDefaults, so GetValue returns
    /// them before any fetch arrives, then starts the fetch.
    /// </summary>
    void InitializeFirebaseRemoteConfig()
    {
        defaults.Add("version_update", "1.0");
        defaults.Add("cognitoSyncTime", "2880");
        defaults.Add("feedPage1Links", "#MazeMilitia Highlights|Have a walkthrough towards remarkable features of Maze Militia.|Grasp it!|https://www.game-site.example/highlights/|00");
        defaults.Add("feedPage2Links","Play With Friends|Learn LAN and Online Multiplayer Connectivity.|Watch|https://www.youtube.com/watch?v=FrQ1noMhWPo|11");
        defaults.Add("feedPage3Links","Tips and Strategies|Know tactical ideas to head towards victory.|Grab It!|https://www.game-site.example/tips-and-strategies/|00");
        defaults.Add("feedPage4Links", "Upcoming Dynamics|Discover the forthcoming innovative updates.|Know it!|https://www.game-site.example/upcoming-dynamics/|00");

        defaults.Add("roundTimeOnline", "5");
        defaults.Add("roundTimeOffline", "10");
        defaults.Add("defaultRoundTime", "5");
        defaults.Add("quickPlayRoundTime", "5");
        defaults.Add("quickMaxPlayers", "8");
        defaults.Add("quickMaxPlayers1", "6");
        defaults.Add("defaultMap", "1");
        defaults.Add("quickPlayMapSeq", "1,2,3,4,5,6,7,8");
        defaults.Add("maxGrenade", "5");
        defaults.Add("maxRemoter", "3");
        defaults.Add("maxMedKits", "1");
        defaults.Add("initCash", "100");
        defaults.Add("initGold", "20");
        defaults.Add("adOnExit", "0");
    	defaults.Add("hideRoomBefore", "30");
        defaults.Add("cognitoVideoSync", "5");
        defaults.Add("missionCoins", "16000");
        defaults.Add("defaultMissionCoins", "8000");
        defaults.Add("playRequestText", "Sent you a play request");
        defaults.Add("playChallangeText", "Challange you to Play!");


        FirebaseRemoteConfig.SetDefaults(defaults);

        FetchData();
        // Set as soon as FetchData returns, without waiting for the fetch, so
        // CheckingLatestVersion may read the default or the previously activated version.
        remoteValueInitiliazed = true;
    }

    void GetFirebaseRemoteValues()
    {
      
    }
    public void FetchData()
    {
        // The one-hour TimeSpan is the cache expiration: values fetched within the last hour are
        // reused instead of asking the server again.
        System.Threading.Tasks.Task fetchTask = FirebaseRemoteConfig.FetchAsync(new TimeSpan(1, 0, 0));
        // FetchComplete runs as a continuation once the task settles, whether it succeeded,
        // faulted or was canceled.
        fetchTask.ContinueWith(FetchComplete);
    }

    void OnRemoteValuesFetched()
    {
        if(remoteValuesFetched!=null)
        {
            remoteValuesFetched();
        }
    }

    void FetchComplete(System.Threading.Tasks.Task fetchTask)
    {

        // These task-state checks only write logs; what happens next depends on
        // Info.LastFetchStatus.
        if (fetchTask.IsCanceled)
        {
            DebugHelper.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            DebugHelper.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            DebugHelper.Log("Fetch completed successfully!");
        }
        //Fetch complete and check result
        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Listeners run after ActivateFetched, so values they read at that moment are
                // the newly activated set.
                bool activated = FirebaseRemoteConfig.ActivateFetched();
                OnRemoteValuesFetched();
                DebugHelper.Log(string.Format("Remote data loaded and ready (last fetch time {0} and Actived {1}).", info.FetchTime,activated));
                break;

            case LastFetchStatus.Failure:
                // Only the Error and Throttled reasons are logged; any other reason passes without
                // a message.
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        DebugHelper.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        DebugHelper.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;

            case LastFetchStatus.Pending:
                DebugHelper.Log("Latest Fetch call still pending.");
                break;
        }
    }

        /// <summary>
        /// Public entry point that runs the one-time initialization, so call it once per instance.
        /// </summary>
        public void GetRemoteData()
    {
        InitializeFirebaseRemoteConfig();
    }
    public  void  CheckForUpdatedVersion()
    {      
        // Runs on MEC's Timing scheduler, which steps the float-yielding iterator below.
        Timing.RunCoroutine(CheckingLatestVersion());
    }

    IEnumerator<float> CheckingLatestVersion()
    {
        // Polls until GetRemoteData has run; each pass yields twice, so checks are two frames
        // apart.
        while(!remoteValueInitiliazed)
        {
            yield return 0f;
            yield return 0f;
        }
        DebugHelper.Log("Remote Version :" + FirebaseRemoteConfig.GetValue("version_update").StringValue);
        // Versions compare as numbers: with a remote "1.5" and an Application.version of "1.4",
        // 1.4 < 1.5 and the update popup shows; an equal or newer local version goes on with
        // startup.
        float newVersion;
        float currentVersion;
        bool remoteParsed = float.TryParse(FirebaseRemoteConfig.GetValue("version_update").StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out newVersion);
        DebugHelper.Log("Remote Version converted : "+ newVersion + "CurrentVersion ---- "+ Application.version);
        if(remoteParsed && float.TryParse(Application.version, NumberStyles.Float, CultureInfo.InvariantCulture, out currentVersion) && currentVersion < newVersion)
        {
            StartGameUI.Instance.noInternetPopup.SetTextMessage("Please Update to version "+newVersion,false,true, false, true);
            StartGameUI.Instance.noInternetPopup.gameObject.SetActive(true);
        }
        else
        {
            Ixnenor.MazeMilitia.Gameplaycode.PrefabManager.Instance.LoadPlayerPrefab();

            // A saved isFBLogin of "success" starts Facebook init with true; otherwise the main UI
            // opens directly.
            if (PlayerPrefs.HasKey("isFBLogin") && PlayerPrefs.GetString("isFBLogin") == "success")
            {
                com.ixnenor.mazemilitia.MyFB.Instance.FbInit(true);

            }
            else
            {
                StartGameUI.Instance.EnableMainUI();

                // When the Tutorial pref is 1, the loading screen is switched off; any other
                // value, including the default 0, leaves it as it is.
                int tutorialCheck = PlayerPrefs.GetInt("Tutorial", 0);
                if (tutorialCheck == 1)
                {
                    torrelio.ui.mazemilitia.StartScreenUIManager.Instance.EnableLoadingScreen(false);
                }
            }
        }

   }
}
