/*
 * Shows in-game kill announcements as an animated banner, one at a time. Each public event call,
 * and each EventKill value from 2 to 11, adds a name to eventList and asks InPlayEventEnable to
 * show the head of that list. While a banner is on screen, the eventEnable flag keeps later names
 * waiting in the list. StartRotationAnimation, StartMovementAnimation and ResetAnimations then
 * play, hide and reset the banner, and afterwards show the next queued name. Sprites are loaded
 * through MainMenuManager from "UI/" plus the event name, and each is unloaded once its banner
 * leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
namespace torrelio.ui.mazemilitia
{
    public class InGameEvents : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; later instances leave it unchanged.
        /// </summary>
        public static InGameEvents Instance;
        public GameObject inGamePlayEvents;
        public Image inGamePlayEventImage;
        /// <summary>
        /// True from the moment a banner starts until ResetAnimations clears it, so only one banner
        /// plays at once.
        /// </summary>
        private bool eventEnable = false;
        private int eventKill = 0;

        /// <summary>
        /// Pending banner names in arrival order; index 0 is next, and it is removed as soon as it
        /// starts playing.
        /// </summary>
        public List<string> eventList = new List<string>();

        /// <summary>
        /// Kill-streak count. Values 2 through 11 queue the matching streak name, while any other
        /// value, including 0 and 1, only stores the number. For example, setting 3 queues "Triple
        /// Kill".
        /// </summary>
        public int EventKill
        {
            get
            {
                return eventKill;
            }
            set
            {
                eventKill = value;
                switch (eventKill)
                {
                    case 2:
                        eventList.Add("Double Kill");
                        // This passes the head of the list rather than the new entry, so a name
                        // queued earlier is shown first and the new one waits its turn.
                        InPlayEventEnable(eventList[0]);
                        break;
                    case 3:
                        eventList.Add("Triple Kill");
                        InPlayEventEnable(eventList[0]);
                        break;
                    case 4:
                        eventList.Add("Multi Kill");
                        InPlayEventEnable(eventList[0]);
                        break;
                    case 5:
                        eventList.Add("Ultra Kill");
                        InPlayEventEnable(eventList[0]);
                        break;
                    case 6:
                        eventList.Add("Killing Spree");
                        InPlayEventEnable(eventList[0]);
                        break;
                    case 7:
                        eventList.Add("Blood Thirsty");
                        InPlayEventEnable(eventList[0]);
                        break;
                    case 8:
                        eventList.Add("Rampage");
                        InPlayEventEnable(eventList[0]);
                        break;
                    case 9:
                        eventList.Add("Dominating");
                        InPlayEventEnable(eventList[0]);
                        break;
                    case 10:
                        eventList.Add("Unstoppable");
                        InPlayEventEnable(eventList[0]);
                        break;
                    case 11:
                        eventList.Add("GodLike");
                        InPlayEventEnable(eventList[0]);
                        break;
                }

            }
        }

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void ResetAllValues()
        {
            eventList.Clear();
            // Setting 0 matches no case, so this zeroes the count without queuing a banner.
            EventKill = 0;
        }

        //For Call FirstBlood Event----
        public void FirstBloodEventCall()
        {
            eventList.Add("First Blood");
            InPlayEventEnable(eventList[0]);

        }

        // For Call GrenadeKill Event----
        public void GrenadeKillEventCall()
        {
            eventList.Add("Grenade Kill");
            InPlayEventEnable(eventList[0]);
        }


        //For Call RemoterKill Event----
        public void RemoterKillEventCall()
        {
            eventList.Add("Remoter Kill");
            InPlayEventEnable(eventList[0]);
        }


        public void LongShotEventCall()
        {
            eventList.Add("LongShot");
            InPlayEventEnable(eventList[0]);
        }


        public void RevengeEventCall()
        {
            eventList.Add("Revenge");
            InPlayEventEnable(eventList[0]);
        }


        public void SurvivorEventCall()
        {
            eventList.Add("Survivor");
            InPlayEventEnable(eventList[0]);
        }


        public void MeleeKilleEventCall()
        {
            eventList.Add("Melee Kill");
            InPlayEventEnable(eventList[0]);
        }


        //For EnableInGameEvent
        void InPlayEventEnable(string _eventName)
        {
            // If a banner is already showing, nothing happens and the name stays at the head of
            // eventList for ResetAnimations to pick up.
            if (!eventEnable)
            {
                eventEnable = true;
                eventList.RemoveAt(0);


                MainMenuManager.Instance.LoadSprite(inGamePlayEventImage, "UI/" + _eventName);
                inGamePlayEventImage.transform.GetChild(0).GetComponent<Text>().text = _eventName.ToUpper();
                StartRotationAnimation();
            }
        }

        void StartRotationAnimation()
        {
            // Rotates the container to 130 degrees over half a second while the image spins to
            // -130, so the image's net rotation stays zero.
            LeanTween.rotateLocal(inGamePlayEvents, new Vector3(0, 0, 130), .5f).setEase(LeanTweenType.easeInSine).
            setOnStart(() =>
            {
                inGamePlayEvents.SetActive(true);
                LeanTween.rotateLocal(inGamePlayEventImage.gameObject, new Vector3(0, 0, -130), .5f).setEase(LeanTweenType.easeInSine);
            }
            ).setOnComplete(() =>
            {
                StartMovementAnimation();
            }
            );
        }

        void StartMovementAnimation()
        {
            // Keeps the banner visible for 1.8 seconds, then slides it to (50, 100) in half a
            // second before hiding it.
            LeanTween.moveLocal(inGamePlayEvents, new Vector3(50, 100, 0), .5f).setEase(LeanTweenType.easeOutBack).setDelay(1.8f).setOnComplete(() =>
              {
                  inGamePlayEvents.SetActive(false);
                  MainMenuManager.Instance.UnloadResourceImage(inGamePlayEventImage);
                  ResetAnimations();
              }
              );
        }

        void ResetAnimations()
        {
            inGamePlayEvents.transform.localEulerAngles = Constants.vector3Zero;
            inGamePlayEventImage.transform.localEulerAngles = Constants.vector3Zero;
            // Returns the container to its starting position (50, -50) so each banner begins from
            // the same place.
            inGamePlayEvents.transform.localPosition = new Vector3(50, -50, 0);
            eventEnable = false;
            // Continues the queue, so names added while this banner played are shown one after
            // another.
            if (eventList.Count > 0)
                InPlayEventEnable(eventList[0]);
        }
    }
}
