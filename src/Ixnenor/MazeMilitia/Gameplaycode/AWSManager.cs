/*
 * Connects the game to AWS through one MonoBehaviour. Cognito credentials are built lazily and
 * shared by a Cognito Sync manager, a DynamoDB client and a Lambda client, all in the US East 2
 * region. Start opens the "PlayerDatabase" dataset and hooks its sync success, conflict and
 * failure events. InitCognitoLogin then routes to ProcessNewLoginRequest or
 * CheckForFirstTimeLogin, depending on whether the locally cached uid matches the signing-in user.
 * Sync requests pass a time-based throttle and are held back while Unity networking runs.
 * ResetCredentials disposes every client and the dataset so the lazy getters rebuild them for a
 * new identity.
 */
using System;
using System.Collections.Generic;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoSync.SyncManager;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Lambda;
using Amazon.Runtime;
using Amazon.Util.Internal.PlatformServices;
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityToolbag;
using AmazonCognitoSyncConfig = Amazon.CognitoSync.AmazonCognitoSyncConfig;
using CognitoSyncManager = Amazon.CognitoSync.SyncManager.CognitoSyncManager;
using Dataset = Amazon.CognitoSync.SyncManager.Dataset;
using SyncConflict = Amazon.CognitoSync.SyncManager.SyncConflict;
using SyncFailureEventArgs = Amazon.CognitoSync.SyncManager.SyncFailureEventArgs;
using SyncSuccessEventArgs = Amazon.CognitoSync.SyncManager.SyncSuccessEventArgs;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class AWSManager : MonoBehaviour
    {

        /// <summary>
        /// Read only when the credentials getter first builds CognitoAWSCredentials. Changing it
        /// later has no effect until ResetCredentials nulls the cached credentials.
        /// </summary>
        public string identityPoolID;
        private CognitoAWSCredentials _credentials;
        /// <summary>
        /// The currently open PlayerDatabase dataset. Whenever it is replaced,
        /// UnregisterDatasetEvents must run on the old instance and RegisterDatasetEvents on the
        /// new one, or sync callbacks are lost or doubled.
        /// </summary>
        public Dataset playerData;
        public Dictionary<string, AttributeValue> response;
        private INetworkReachability networkReachability;
        public static AWSManager Instance;
        private CognitoSyncManager _syncManager;
        private AmazonDynamoDBClient _dynamoClient;
        private AmazonLambdaClient _lambdaClient;
        /// <summary>
        /// These three actions are raised through the OnNewUserLoggedIn, OnFirstTimeUserLoggedIn
        /// and OnNewUSerDataSynced helpers, which skip the call when no listener is attached.
        /// </summary>
        public Action<string> newUserLoggedIn;
        public Action<string> firstTimeUserLoggedIn;
        public Action<Dataset> newUserDataSynced;

        /// <summary>
        /// Only one pending callback is kept per operation. Each Put or Delete call replaces it,
        /// and the response handler invokes whatever is stored when the response arrives.
        /// </summary>
        private Action putCallback;
        private Action<bool> deleteCallback;

        /// <summary>
        /// Set true by the login flows and false by PlayerLoggedOut. The public
        /// SynchronizeCognitoData passes it on as isLoggedIn, so no sync starts before a login has
        /// been accepted.
        /// </summary>
        public bool isUserAuthorized = false;

        private bool _synchronizationStarted;
        /// <summary>
        /// Replaced on every sync start, even with null, so SyncSuccessCallback always invokes the
        /// callback of the most recent sync request.
        /// </summary>
        private Action<Dataset> _syncCallback;

        /// <summary>
        /// Created on first access. Every client getter below goes through this property, so they
        /// all share one identity until ResetCredentials nulls the backing field.
        /// </summary>
        private CognitoAWSCredentials credentials
        {
            get
            {
                if (_credentials == null)
                {
                    _credentials = new CognitoAWSCredentials(identityPoolID, RegionEndpoint.USEast2);
                }
                return _credentials;
            }
        }

        /// <summary>
        /// Reading this also forces the credentials to be created, so the sync manager is bound to
        /// whatever credentials exist at that moment.
        /// </summary>
        private CognitoSyncManager syncManager
        {
            get
            {
                if (_syncManager == null)
                    _syncManager = new CognitoSyncManager(credentials, new AmazonCognitoSyncConfig
                    {
                        RegionEndpoint = RegionEndpoint.USEast2

                    });
                return _syncManager;
            }
        }

        public AmazonDynamoDBClient dynamoClient
        {
            get
            {
                if (_dynamoClient == null)
                {
                    _dynamoClient = new AmazonDynamoDBClient(credentials, RegionEndpoint.USEast2);
                }
                return _dynamoClient;
            }
        }

        public AmazonLambdaClient lambdaClient
        {
            get
            {
                if (_lambdaClient == null)
                {
                    _lambdaClient = new AmazonLambdaClient(credentials, RegionEndpoint.USEast2);
                }
                return _lambdaClient;
            }
        }

        void Awake()
        {
            Utility.InitializeSingleton(ref Instance, this, true);
        }

        void Start()
        {

            // Runs before the dataset is opened so the SDK's Unity integration is in place when
            // the sync manager is first built.
            Amazon.UnityInitializer.AttachToGameObject(this.gameObject);
            AWSConfigs.LoggingConfig.LogTo = LoggingOptions.None;
            // Reading syncManager here creates both the credentials and the sync manager. The
            // event handlers are attached right after, so none are missing when the first sync
            // runs.
            playerData = syncManager.OpenOrCreateDataset("PlayerDatabase");
            RegisterDatasetEvents();
        }

        private void OnNewUserLoggedIn(string uid)
        {
            if (newUserLoggedIn != null)
                newUserLoggedIn(uid);
        }
        private void OnFirstTimeUserLoggedIn(string uid)
        {
            if (firstTimeUserLoggedIn != null)
                firstTimeUserLoggedIn(uid);
        }
        private void OnNewUSerDataSynced(Dataset dataset)
        {
            if (newUserDataSynced != null)
                newUserDataSynced(dataset);
        }
        /// <summary>
        /// Serializes the five strings into one JSON object and invokes the push Lambda function
        /// asynchronously. The try block only catches exceptions thrown while the request is built
        /// or started; failures during the call reach LambdaResponse through result.Exception
        /// instead.
        /// </summary>
        public void FCMRequestViaLambda(string uids, string uname, string data, string title, string body)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string> {
                        {
                            "uid",
                            uids
                        },
                        {
                            "data",
                            data
                        },
                        {
                            "uname",
                            uname
                        },
                        {
                            "title",
                            title
                        },
                        {
                            "body",
                            body
                        }
                };

                Amazon.Lambda.Model.InvokeRequest request = new Amazon.Lambda.Model.InvokeRequest() {
                            FunctionName = "mazemilitiapush",
                            Payload = JsonConvert.SerializeObject(parameters),
                            InvocationType = Amazon.Lambda.InvocationType.RequestResponse
                };

                lambdaClient.InvokeAsync(request, LambdaResponse);
            }
            catch (Amazon.CognitoIdentity.AmazonCognitoIdentityException ace)
            {
                DebugHelper.Log("Amazon Cognito Identity Exception caught");
            }
            catch (Amazon.Lambda.AmazonLambdaException ade)
            {
                DebugHelper.Log("Amazon lambda Exception caught");
            }
            catch (System.AccessViolationException ave)
            {
                DebugHelper.Log("Access violation Exception caught");
            }
            catch (Amazon.Runtime.AmazonDateTimeUnmarshallingException adt)
            {
                DebugHelper.Log("AmazonDateTimeUnmarshallingException caught");
            }
            catch (Amazon.Runtime.AmazonUnmarshallingException au)
            {
                DebugHelper.Log("AmazonDateTimeUnmarshallingException caught");
            }
            catch (System.Net.HttpListenerException he)
            {
                DebugHelper.Log("HttpListener exception caught");
            }
            catch (Amazon.Runtime.AmazonServiceException ase)
            {
                DebugHelper.Log("Amazon Service Exception caught");
            }
            catch (Amazon.Runtime.AmazonClientException ace)
            {
                DebugHelper.Log("Amazon Client Exception caught");
            }
        }

        /// <summary>
        /// Queries the kills index for items whose gametitle is "maze" and whose kills are above 0.
        /// ScanIndexForward false returns the highest kills first, and Limit 10 caps the page, so
        /// the result is the top ten. Each attribute's key and string value are only logged.
        /// </summary>
        public void top10users()
        {
            QueryRequest request = new QueryRequest()
            {
                TableName = "leaderboard",
                Select = Select.ALL_ATTRIBUTES,
                IndexName = "gametitle-kills-index",
                KeyConditionExpression = "gametitle = :v_hash and kills > :v_range",
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                {":v_hash",new AttributeValue { S =  "maze" }},
                {":v_range",new AttributeValue { N = "0" }}
            },
                ScanIndexForward = false,
                Limit = 10

            };
            dynamoClient.QueryAsync(request, (result) =>
            {
                if (result.Exception != null)
                {
                    DebugHelper.Log(result.Exception.Message);
                    return;
                }
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    foreach (KeyValuePair<string, AttributeValue> pair in item)
                    {
                        DebugHelper.Log(string.Concat(pair.Key, " : " , pair.Value.S, "\n"));
                    }
                }
            });
        }

        /// <summary>
        /// Counts leaderboard items with strictly more kills than score. For score "15" with
        /// players at 20, 18, 16 and 10, Count is 3, so the top player gets 0. score goes into a
        /// numeric attribute and must parse as a number.
        /// </summary>
        public void getRank(string score)
        {
            QueryRequest request = new QueryRequest()
            {
                TableName = "leaderboard",
                Select = Select.COUNT,
                IndexName = "gametitle-kills-index",
                KeyConditionExpression = "gametitle = :v_hash and kills > :v_range",
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                {":v_hash",new AttributeValue { S =  "maze" }},
                {":v_range",new AttributeValue { N = score }}
                }
        };

            dynamoClient.QueryAsync(request, (result) =>
            {
                if (result.Exception != null)
                {
                    DebugHelper.Log(result.Exception.Message);
                    return;
                }
                DebugHelper.Log("My Rank" + result.Response.Count);
            });
        }


        /// <summary>
        /// Writes an item keyed by uid and token into the fcm table. The stored callback runs only
        /// when DynamoPutResponse sees HTTP 200.
        /// </summary>
        public void PutFcmToDynamoDb(string uid, string token, Action callback = null)
        {
            try
            {
                putCallback = callback;
                Amazon.DynamoDBv2.Model.PutItemRequest request = new PutItemRequest();
                request.TableName = "fcm";
                request.Item = new Dictionary<string, AttributeValue>
                {
					{"uid",new AttributeValue{S = uid}},
					{"token",new AttributeValue{S = token}},
                };
                dynamoClient.PutItemAsync(request, DynamoPutResponse);
            }
            catch (Amazon.CognitoIdentity.AmazonCognitoIdentityException ace)
            {
                DebugHelper.Log("Amazon Cognito Identity Exception caught");
            }
            catch (Amazon.DynamoDBv2.AmazonDynamoDBException ade)
            {
                DebugHelper.Log("Amazon DynamoDb Exception caught");
            }
            catch (System.AccessViolationException ave)
            {
                DebugHelper.Log("Access violation Exception caught");
            }
            catch (Amazon.Runtime.AmazonDateTimeUnmarshallingException adt)
            {
                DebugHelper.Log("AmazonDateTimeUnmarshallingException caught");
            }
            catch (Amazon.Runtime.AmazonUnmarshallingException au)
            {
                DebugHelper.Log("AmazonDateTimeUnmarshallingException caught");
            }
            catch (System.Net.HttpListenerException he)
            {
                DebugHelper.Log("HttpListener exception caught");
            }
            catch (Amazon.Runtime.AmazonServiceException ase)
            {
                DebugHelper.Log("Amazon Service Exception caught");
            }
            catch (Amazon.Runtime.AmazonClientException ace)
            {
                DebugHelper.Log("Amazon Client Exception caught");
            }
        }
        /// <summary>
        /// Deletes the fcm item with this uid and token pair. Exceptions thrown synchronously show
        /// the server-down popup through ActionOnExceptionGenerated; asynchronous failures are
        /// handled in DynamoDeleteResponse.
        /// </summary>
        public void DeleteFcmFromDynamoDb(string uid, string token, Action<bool> callback = null)
        {
            try
            {
                deleteCallback = callback;
                Amazon.DynamoDBv2.Model.DeleteItemRequest request = new DeleteItemRequest();
                request.TableName = "fcm";

                request.Key = new Dictionary<string, AttributeValue>
                {
					{"uid",new AttributeValue{S = uid}},
					{"token",new AttributeValue{S = token}},
                };
                dynamoClient.DeleteItemAsync(request, DynamoDeleteResponse);
            }
            catch (Amazon.CognitoIdentity.AmazonCognitoIdentityException ace)
            {
                DebugHelper.Log("Amazon Cognito Identity Exception caught");
                ActionOnExceptionGenerated();
            }
            catch (Amazon.DynamoDBv2.AmazonDynamoDBException ade)
            {
                DebugHelper.Log("Amazon DynamoDb Exception caught");
                ActionOnExceptionGenerated();
            }
            catch (System.AccessViolationException ave)
            {
                DebugHelper.Log("Access violation Exception caught");
                ActionOnExceptionGenerated();
            }
            catch (Amazon.Runtime.AmazonDateTimeUnmarshallingException adt)
            {
                DebugHelper.Log("AmazonDateTimeUnmarshallingException caught");
                ActionOnExceptionGenerated();
            }
            catch (Amazon.Runtime.AmazonUnmarshallingException au)
            {
                DebugHelper.Log("AmazonDateTimeUnmarshallingException caught");
                ActionOnExceptionGenerated();
            }
            catch (System.Net.HttpListenerException he)
            {
                DebugHelper.Log("HttpListener exception caught");
                ActionOnExceptionGenerated();
            }
            catch (Amazon.Runtime.AmazonServiceException ase)
            {
                DebugHelper.Log("Amazon Service Exception caught");
                ActionOnExceptionGenerated();
            }
            catch (Amazon.Runtime.AmazonClientException ace)
            {
                DebugHelper.Log("Amazon Client Exception caught");
                ActionOnExceptionGenerated();
            }
        }

        /// <summary>
        /// On a response without exception, the stored callback receives true only for HTTP 200. On
        /// an exception the callback is not invoked; the internet popup is shown instead, with
        /// MyFB's logout as its action.
        /// </summary>
        private void DynamoDeleteResponse(AmazonServiceResult<DeleteItemRequest, DeleteItemResponse> result)
        {
            if (result.Exception == null)
            {
                var status = result.Response.HttpStatusCode;
                if (status != System.Net.HttpStatusCode.OK)
                {
                }
                else
                {
                    DebugHelper.Log("fcm data Deleted");
                    DebugHelper.Log("http code " + result.Response.HttpStatusCode);
                }

                if (deleteCallback != null)
                {
                    deleteCallback(result.Response.HttpStatusCode == System.Net.HttpStatusCode.OK);
                }
            }
            else
            {
                DebugHelper.Log(result.Exception.Message);
                StartGameUI.Instance.ShowInternetPopup(MyFB.Instance.InitiateLogout);
            }
        }
        /// <summary>
        /// The put callback fires only for HTTP 200; any other status ends silently. On an
        /// exception, the popup's action is SendToDB.SendUserDataToServer.
        /// </summary>
        private void DynamoPutResponse(AmazonServiceResult<PutItemRequest, PutItemResponse> result)
        {
            if (result.Exception == null)
            {
                var status = result.Response.HttpStatusCode;
                if (status != System.Net.HttpStatusCode.OK)
                {
                }
                else
                {
                    if (putCallback != null)
                    {
                        putCallback();
                    }

                    DebugHelper.Log("http code " + result.Response.HttpStatusCode);
                }
            }
            else
            {
                DebugHelper.Log(result.Exception.Message);
                StartGameUI.Instance.ShowInternetPopup(SendToDB.Instance.SendUserDataToServer);
            }
        }

        /// <summary>
        /// Only failures are acted on, and they are just logged. A successful invoke's payload is
        /// not read.
        /// </summary>
        private void LambdaResponse(AmazonServiceResult<Amazon.Lambda.Model.InvokeRequest, Amazon.Lambda.Model.InvokeResponse> result)
        {
            if (result.Exception == null)
            {
            }
            else
            {
                DebugHelper.Log(result.Exception.Message);
            }
        }

        /// <summary>
        /// Does nothing unless both uid and token are present. Adds the social login to the
        /// credentials and reads the uid cached in the local dataset to choose a path.
        /// </summary>
        public void InitCognitoLogin(string uid,string fbToken) {
			// Logs only whether the token exists, never the token itself.
			DebugHelper.Log("FBToken in AWS : " + (string.IsNullOrEmpty(fbToken) ? "missing" : "present") + " UID : " + uid);
			if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(fbToken))
			{
				credentials.AddLogin("graph.facebook.com", fbToken);
				string storedUid = playerData.Get("uid");

				// An empty cached uid means the dataset holds no known user. The credentials are
				// cleared and the dataset reopened so they bind to the identity of this login, and
				// the uid is then read again from the new dataset.
				if (string.IsNullOrEmpty(storedUid))
				{
					// Events are detached before the dataset is replaced; otherwise the old
					// instance would keep invoking the handlers.
					UnregisterDatasetEvents();
					credentials.Clear();
					// Clear drops the logins added just above, so the login has to be added again
					// before the dataset is reopened.
					credentials.AddLogin("graph.facebook.com", fbToken);
					playerData = syncManager.OpenOrCreateDataset("PlayerDatabase");
					RegisterDatasetEvents();
					storedUid = playerData.Get("uid");
				}

				DebugHelper.Log("Credentials : " + credentials);

				// The fast path needs both a cached uid and syncSuccess set to 1. After
				// PlayerLoggedOut deletes syncSuccess, even a cached uid goes through
				// CheckForFirstTimeLogin and a full sync.
				if (!string.IsNullOrEmpty(storedUid) && PlayerPrefs.GetInt("syncSuccess", 0) == 1)
				{
					DebugHelper.Log("Check karo navo nathi ne???");
					ProcessNewLoginRequest(storedUid, uid, fbToken);
				}
				else
				{
					DebugHelper.Log("Are yaar khabar nathi kon che?");
					CheckForFirstTimeLogin(uid);
				}
			}
		}

        /// <summary>
        /// Forces a sync as logged in, skipping the authorization flag, and runs the callback from
        /// SyncSuccessCallback once the server copy is merged. The synced uid decides the branch: a
        /// match is a returning user, anything else is a first login. Both branches set
        /// isUserAuthorized and the syncSuccess flag and push user data to the server.
        /// </summary>
        private void CheckForFirstTimeLogin(string uid)
        {
            // isCompulsary true makes canStartSync true at once, so IsSyncDataAllowed, including
            // its network-activity check, is never consulted.
            SynchronizeCognitoData(true, playerDataSet =>
            {
                DebugHelper.Log("Uid in check for first time login");

                string savedUid = playerData.Get("uid");
                if (!string.IsNullOrEmpty(savedUid) && savedUid == uid)
                {
                    DebugHelper.Log("have khabar padi tu avi gayo cho ekk var");
                    DebugHelper.Log("farithi swagat che");
                    OnNewUSerDataSynced(playerDataSet);
                    MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(true);
                    MainMenuManager.Instance.CongnitoResetGunSelectNEquipmentPanels();
                    StartGameUI.Instance.EnableLoadingScreen(false);
                    SendToDB.Instance.SendUserDataToServer();
                    isUserAuthorized = true;
                    PlayerPrefs.SetInt("syncSuccess", 1);
                }
                else
                {
                    DebugHelper.Log("Maheman avya");
                    OnFirstTimeUserLoggedIn(uid);

                    // Put only changes the local dataset. The uid reaches the server on the next
                    // successful sync.
                    playerData.Put("uid", uid);
                    isUserAuthorized = true;
                    PlayerPrefs.SetInt("syncSuccess", 1);
                    MainMenuManager.Instance.CongnitoResetGunSelectNEquipmentPanels();
                    StartGameUI.Instance.EnableLoadingScreen(false);
                    SendToDB.Instance.SendUserDataToServer();
                }
            }, true);
        }

        /// <summary>
        /// For the same uid, authorization is granted without a sync and the score is fetched. For
        /// a different uid, everything is reset first; the fresh credentials carry no logins, so
        /// the login is added again before the first-time check syncs.
        /// </summary>
        private void ProcessNewLoginRequest(string storedUid, string uid, string fbToken)
        {
            if (storedUid == uid)
            {
                    DebugHelper.Log("Tu to juno cho last time valo");
                    isUserAuthorized = true;
                    PlayerPrefs.SetInt("syncSuccess", 1);
                    StartGameUI.Instance.EnableLoadingScreen(false);
                    SendToDB.Instance.SendUserDataToServer();
                    MyFB.Instance.GetMyScoreFromFbLeaderboard();
            }
            else
            {
                // ResetCredentials also deletes the local dataset, so the new user's sync starts
                // from an empty local copy rather than the previous user's data.
                ResetCredentials();
                credentials.AddLogin("graph.facebook.com", fbToken);
                OnNewUserLoggedIn(uid);
                CheckForFirstTimeLogin(uid);
            }
        }

        /// <summary>
        /// Forced sync with no callback. It still only runs when isUserAuthorized is true.
        /// </summary>
        public void SyncOnVideoAd()
        {
            SynchronizeCognitoData(null, true);
        }

        /// <summary>
        /// Requires Instance and playerData to be set, which happens in Awake and Start. The write
        /// is local until the next sync.
        /// </summary>
        public  static void SaveDataToDataSet(string key, string value)
        {
            AWSManager.Instance.playerData.Put(key, value);
        }

        /// <summary>
        /// Throttles non-forced syncs with a timestamp stored as DateTime.ToBinary text. A missing
        /// or empty timestamp is written as now and the sync is allowed. Otherwise the sync is
        /// allowed only if enough minutes have passed or isCompulsary is set. Every allowed case
        /// also requires that no Unity NetworkServer or NetworkClient is active.
        /// </summary>
        private bool IsSyncDataAllowed(bool isCompulsary)
        {
            if (ES2.Exists("lastSyncTime"))
            {
                string storedSyncTime = torrelio.ui.mazemilitia.DataManager.Instance.LoadData<string>("lastSyncTime");
                if (string.IsNullOrEmpty(storedSyncTime))
                {
                    // The timestamp is saved before the network check, so a sync blocked by an
                    // active networking session still restarts the interval.
                    torrelio.ui.mazemilitia.DataManager.Instance.SaveData<string>(DateTime.Now.ToBinary().ToString(), "lastSyncTime");
                    return !NetworkServer.active && !NetworkClient.active;
                }
                else
                {
                    // Reverses the ToBinary encoding used when saving. Text that does not parse as
                    // a long makes Convert.ToInt64 throw here.
                    long lastSyncData = System.Convert.ToInt64(storedSyncTime);
                    DateTime storedTime = System.DateTime.FromBinary(lastSyncData);
                    TimeSpan timeComparison = System.DateTime.Now.Subtract(storedTime);
                    // Seconds are dropped. For 1 day, 2 hours and 5 minutes elapsed: 2*60 +
                    // 1*24*60 + 5 = 1565 minutes, compared against the configured CognitoSyncTime.
                    int minutesConvertedToDay = timeComparison.Hours * 60 + timeComparison.Days * 24 * 60 + timeComparison.Minutes;
                    if (minutesConvertedToDay > UpdateChecker.Instance.CognitoSyncTime || isCompulsary)
                    {
                        torrelio.ui.mazemilitia.DataManager.Instance.SaveData<string>(DateTime.Now.ToBinary().ToString(), "lastSyncTime");
                        return !NetworkServer.active && !NetworkClient.active;
                    }
                }

            } else
            {
                torrelio.ui.mazemilitia.DataManager.Instance.SaveData<string>(DateTime.Now.ToBinary().ToString(), "lastSyncTime");
                return !NetworkServer.active && !NetworkClient.active;

            }

            // Reached only when a timestamp exists, too little time has passed, and the sync is
            // not compulsory.
            return false;
        }

        public void SynchronizeCognitoData(Action<Dataset> callback = null,bool isCompulsary = false) {
            SynchronizeCognitoData(isUserAuthorized, callback,isCompulsary);
        }

        /// <summary>
        /// A compulsory request skips the throttle. A dataset that still holds a uid while
        /// isLoggedIn is false only logs. When not logged in and no uid is cached, nothing is
        /// started either. The catch blocks cover only exceptions thrown while starting;
        /// asynchronous sync errors arrive in SyncFailureCallback.
        /// </summary>
        private void SynchronizeCognitoData(bool isLoggedIn,Action<Dataset> callback = null,bool isCompulsary = false) {
            bool canStartSync = false;
            canStartSync = isCompulsary;
            if (!canStartSync)
            {
                canStartSync = IsSyncDataAllowed(isCompulsary);
            }

            if (canStartSync)
            {
                DebugHelper.Log("Synchronization allowed : " + isLoggedIn);
                if (!string.IsNullOrEmpty(playerData.Get("uid")) && isLoggedIn == false)
                    DebugHelper.Log("You are once logged in with facebook right now you are logged out");
                else
                {
                    try
                    {
                        if (isLoggedIn)
                        {
                            DebugHelper.Log("calling Synchronization and assigning callback");
                            _synchronizationStarted = true;
                            _syncCallback = callback;
                            // The timestamp is refreshed here as well, so compulsory syncs also
                            // push back the next throttled one.
                            torrelio.ui.mazemilitia.DataManager.Instance.SaveData<string>(DateTime.Now.ToBinary().ToString(),"lastSyncTime");
                            // The SDK waits for connectivity before syncing and reports the
                            // outcome through the dataset events registered in
                            // RegisterDatasetEvents.
                            playerData.SynchronizeOnConnectivity();
                        }
                    }
                    catch (Amazon.CognitoIdentity.AmazonCognitoIdentityException ace)
                    {
                        DebugHelper.Log("Amazon Cognito Identity Exception caught");
                        ActionOnExceptionGenerated();
                    }
                    catch (Amazon.CognitoSync.AmazonCognitoSyncException ace)
                    {
                        DebugHelper.Log("Amazon Cognito Sync Exception caught");
                        ActionOnExceptionGenerated();
                    }
                    catch (System.AccessViolationException ave)
                    {
                        DebugHelper.Log("Access violation Exception caught");
                        ActionOnExceptionGenerated();
                    }
                    catch (Amazon.Runtime.AmazonDateTimeUnmarshallingException adt)
                    {
                        DebugHelper.Log("AmazonDateTimeUnmarshallingException caught");
                        ActionOnExceptionGenerated();
                    }
                    catch (Amazon.Runtime.AmazonUnmarshallingException au)
                    {
                        DebugHelper.Log("AmazonDateTimeUnmarshallingException caught");
                        ActionOnExceptionGenerated();
                    }
                    catch (System.Net.HttpListenerException he)
                    {
                        DebugHelper.Log("HttpListener exception caught");
                        ActionOnExceptionGenerated();
                    }
                    catch (Amazon.Runtime.AmazonServiceException ase)
                    {
                        DebugHelper.Log("Amazon Service Exception caught");
                        ActionOnExceptionGenerated();
                    }
                    catch (Amazon.Runtime.AmazonClientException ace)
                    {
                        DebugHelper.Log("Amazon Client Exception caught");
                        ActionOnExceptionGenerated();
                    }
                }
            }

        }

        /// <summary>
        /// Passes playerData, not the event sender, to the stored callback, so the handler depends
        /// on playerData still being the dataset that synced.
        /// </summary>
        private void SyncSuccessCallback(object sender, SyncSuccessEventArgs e)
        {
			_synchronizationStarted = false;
			DebugHelper.Log("Sync success " + _syncCallback);
			if (_syncCallback != null)
			{
				DebugHelper.Log("Sync success caling");
				_syncCallback(playerData);
			}
		}

        /// <summary>
        /// Popups appear only outside gameplay, meaning no GameManager instance and no Photon room.
        /// An expired-credentials message gets the date and time popup and returns early. An
        /// authorized user gets a plain retry popup. An unauthorized user has the credentials
        /// reset, and the popup's action retries the Cognito login through MyFB.
        /// </summary>
        private void SyncFailureCallback(object sender, SyncFailureEventArgs syncFailureEventArgs)
        {
            if (syncFailureEventArgs.Exception != null)
            {
                DebugHelper.Log( "Sync Failed");
                DebugHelper.Log(syncFailureEventArgs.Exception);
                if (GameManager.Instance == null && !PhotonNetwork.inRoom)
                {
                    if (syncFailureEventArgs.Exception.Message.Contains("credentials have already expired"))
                    {
                        StartGameUI.Instance.ShowInternetPopup(null, false, true, "Make sure your DateTime settings are correct. Automatic settings are recommended.");
                        return;
                    }
                    if (isUserAuthorized)
                    {
                        DebugHelper.Log("User is Authorized but syn failed");
                        StartGameUI.Instance.ShowInternetPopup();
                    }
                    else
                    {
                        DebugHelper.Log("User is not Authorized and sync allowed how????");
                        ResetCredentials();
                        StartGameUI.Instance.ShowInternetPopup(() => { MyFB.Instance.LoginTOAWSCognito(false); });
                    }
                }
            }
        }


		/// <summary>
		/// Every conflict is resolved in favour of the server record. The database refresh goes
		/// through the Dispatcher so it runs on Unity's main thread. Returning true lets the
		/// synchronization continue after resolution.
		/// </summary>
		private bool HandleSyncConflict(Dataset dataset, List<SyncConflict> conflicts)
		{
			List<Record> resolved = new List<Record>();
			for (int i = 0; i < conflicts.Count; i++)
			{
				SyncConflict conflict = conflicts[i];
				resolved.Add(conflict.ResolveWithRemoteRecord());
			}
			dataset.Resolve(resolved);
			Dispatcher.Invoke(() =>
			{
				torrelio.ui.mazemilitia.DataManager.Instance.RefreshUserDatabase(dataset);
			});

			return true;
		}

        /// <summary>
        /// Deleting syncSuccess forces the next login through the sync path in InitCognitoLogin.
        /// </summary>
        public void PlayerLoggedOut() {
            ResetCredentials();
            isUserAuthorized = false;
            PlayerPrefs.DeleteKey("syncSuccess");
        }

        /// <summary>
        /// Order matters. The credentials and sync manager are nulled before the final
        /// OpenOrCreateDataset, so the lazy getters rebuild both for the new identity. The old
        /// dataset's events are removed before it is disposed and deleted, and the new dataset gets
        /// fresh handlers. The rebuilt credentials carry no logins, so callers must add one again.
        /// </summary>
        private void ResetCredentials() {
            DebugHelper.Log("Resetting Credentials of AWS");
            if (_credentials != null) {
                _credentials.RemoveLogin("graph.facebook.com");
                _credentials.Clear();
                _credentials = null;
            }
            if (_syncManager != null) { 
                _syncManager.Dispose();
            _syncManager = null;
            }
            if (_dynamoClient != null) {
                _dynamoClient.Dispose();
                _dynamoClient = null;
            }
            if (_lambdaClient != null) {
                _lambdaClient.Dispose();
                _lambdaClient = null;
            }
            if (playerData != null) {
                UnregisterDatasetEvents();
                playerData.Dispose();
                playerData.Delete();
            }
            playerData = syncManager.OpenOrCreateDataset("PlayerDatabase");
            RegisterDatasetEvents();
        }

        /// <summary>
        /// Must be called once per dataset instance. Registering twice on the same instance would
        /// invoke each handler twice per event.
        /// </summary>
        private void RegisterDatasetEvents()
        {
            DebugHelper.Log("Registering DatasetEvents");
            if (playerData != null)
            {
                playerData.OnSyncSuccess += SyncSuccessCallback;
                playerData.OnSyncConflict += HandleSyncConflict;
                playerData.OnSyncFailure += SyncFailureCallback;
            }
        }


        /// <summary>
        /// Removing a handler that was never attached has no effect in C#, so calling this before
        /// any registration is harmless.
        /// </summary>
        private void UnregisterDatasetEvents()
        {
            DebugHelper.Log("UnRegistering DatasetEvents");
            if (playerData != null)
            {
                playerData.OnSyncSuccess -= SyncSuccessCallback;
                playerData.OnSyncConflict -= HandleSyncConflict;
                playerData.OnSyncFailure -= SyncFailureCallback;
            }
        }


        /// <summary>
        /// The server-down popup is shown only outside gameplay, using the same GameManager and
        /// Photon room test as SyncFailureCallback. The start screen's loading screen is hidden in
        /// every case.
        /// </summary>
        private void ActionOnExceptionGenerated(string extraMessage =  null)
        {
            if (!string.IsNullOrEmpty(extraMessage))
            {
                DebugHelper.Log(extraMessage);
            }

            if (GameManager.Instance == null && !PhotonNetwork.inRoom)
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("It Seems Server Is Down. Please Try After Sometime.", null, true);
            }
            StartScreenUIManager.Instance.EnableLoadingScreen(false);
        }
    }
}
