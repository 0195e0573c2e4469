/*
 * Highlights whichever item sits at the centre of a horizontal scroll strip, for either the
 * daily-gift screen or the in-app purchase screen. Which screen it serves depends on which
 * controller field is set. Each frame with isMagnification on, a UI raycast from the screen centre
 * picks the top element. Only a change of that element triggers work: the matching button is
 * scaled up and reported to the controller, and every other button is scaled back to 1. Sprites
 * come from the daily-bonus atlas, which is loaded on enable and released on disable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;

namespace torrelio.ui.mazemilitia
{
    public class Magnification : MonoBehaviour
    {
        public DailyGiftController DailyGiftControllerScript;
        public InAppPurchaseUI InAppPurchseScript;
        public Vector2 raycastPosition = new Vector2(0, 4);
        public List<Sprite> boxSprite = new List<Sprite>();
        public bool isMagnification;
        public float BoxSize = 1.15f;
        GameObject focalElement;

        public GameObject[] Buttons;
        public HorizontalScrollSnap horizontalScrollSnap;

        Atlas dailybonus;

        void Awake()
        {
            if (DailyGiftControllerScript != null)
            {
                // DayCount indexes Buttons. Once it reaches DbMaxDayCount it is reset to 0 here,
                // so the gift cycle restarts at the first button.
                if (DataManager.Instance.Gamedata.DayCount < DataManager.Instance.Gamedata.DbMaxDayCount)
                {
                    DailyGiftControllerScript.MotoGameObject(Buttons[DataManager.Instance.Gamedata.DayCount]);
                }
                else
                {
                    DataManager.Instance.Gamedata.DayCount = 0;
                    DailyGiftControllerScript.MotoGameObject(Buttons[DataManager.Instance.Gamedata.DayCount]);
                }
            }
            if (InAppPurchseScript != null)
            { 
                // The purchase screen always starts focused on the first button.
                InAppPurchseScript.MotoGameObject(Buttons[0]);
            }
        }

        private void OnEnable()
        {
            dailybonus = AtlasManager.Instance.LoadAtlasAtPath("GUI/DailyBonusUi");

            // The add order fixes the indices used below: 0 is inactive, 1 is active, 2 is hover
            // and 3 is the plain box. OnDisable clears the list, so each enable rebuilds the same
            // four entries.
            boxSprite.Add(dailybonus.GetSpriteImageRegistrationNotRequired("DailyBonus_Inactive"));
            boxSprite.Add(dailybonus.GetSpriteImageRegistrationNotRequired("DailyBonus_Active"));
            boxSprite.Add(dailybonus.GetSpriteImageRegistrationNotRequired("Daily_Bonus_Hover"));
            boxSprite.Add(dailybonus.GetSpriteImageRegistrationNotRequired("box"));


            if (DailyGiftControllerScript != null)
            {
                // The scroll strip opens on the current day's button, and that button gets the
                // hover sprite. ZoomIn and ZoomOut skip the current day's button, so it keeps this
                // sprite.
                horizontalScrollSnap.StartingScreen = DataManager.Instance.Gamedata.DayCount;
                Buttons[DataManager.Instance.Gamedata.DayCount].GetComponent<Image>().sprite = boxSprite[2];
            }
        }

        private void OnDisable()
        {
            boxSprite.Clear();
            AtlasManager.Instance.RemoveAtlas("GUI/DailyBonusUi");
        }

        void Update()
        {
            if (isMagnification)
            {
                DoMagnification();
            }
        }


        void DoMagnification()
        {
            var pointer = new PointerEventData(EventSystem.current);
            // The probe point is the screen centre, using integer halves of the screen size, so
            // the element scrolled into the middle is the one hit.
            pointer.position = new Vector2((Screen.width / 2), (Screen.height / 2));
            var raycastResults = new List<RaycastResult>();

            EventSystem.current.RaycastAll(pointer, raycastResults);

            if (raycastResults.Count > 0)
            {
                // Only the frontmost raycast hit is used.
                BiloriKach(raycastResults[0].gameObject);
            }
        }

        void BiloriKach(GameObject motoObject)
        {
            // Forgets the previous focus when a different element is hit. While the same element
            // stays centred, both checks fail and nothing is re-tweened.
            if (motoObject != focalElement && focalElement != null)
            {
                focalElement = null;
            }
            if (focalElement == null)
            {
                // A centred element that is not one of the Buttons still becomes the focus. In
                // that case no name matches, so every button is zoomed out.
                focalElement = motoObject;
                for (int i = 0; i < Buttons.Length; i++)
                {
                    if (Buttons[i].name == motoObject.name)
                    {
                        ZoomIn(motoObject);
                        if (DailyGiftControllerScript != null)
                            DailyGiftControllerScript.MotoGameObject(motoObject);
                        if (InAppPurchseScript != null)
                            InAppPurchseScript.MotoGameObject(motoObject);
                    }
                    else
                    {
                        // A running tween on the button is cancelled first, so the 0.1-second
                        // zoom-out is not mixed with an unfinished zoom-in.
                        if(LeanTween.isTweening(Buttons[i]))
                        LeanTween.cancel(Buttons[i]);
                        ZoomOut(Buttons[i]);
                    }
                }
            }
        }


        public void ZoomIn(GameObject g)
        {
            // Scales to BoxSize times the normal size, which is 1.15 by default.
            LeanTween.scale(g, Constants.vector3One * BoxSize, 0.1f);
            if (DailyGiftControllerScript != null)
            {
                // The Count check covers calls made before OnEnable has filled the sprite list.
                if (boxSprite.Count > 0 && g.name != Buttons[DataManager.Instance.Gamedata.DayCount].name)
                {
                    g.GetComponent<Image>().sprite = boxSprite[1];
                }
            }
            else
            {
                if (boxSprite.Count > 0)
                {
                    g.GetComponent<Image>().sprite = boxSprite[3];
                }
            }
        }

        public void ZoomOut(GameObject g)
        {
            LeanTween.scale(g, Constants.vector3One, 0.1f);
            if (DailyGiftControllerScript != null)
            {
                if (boxSprite.Count > 0 && g.name != Buttons[DataManager.Instance.Gamedata.DayCount].name)
                {
                    g.GetComponent<Image>().sprite = boxSprite[0];
                }
            }
            else
            {
                if (boxSprite.Count > 0)
                {
                    g.GetComponent<Image>().sprite = boxSprite[3];
                }
            }
        }
    }
}
