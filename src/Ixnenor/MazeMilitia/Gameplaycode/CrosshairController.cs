/*
 * Animates a UI crosshair. Joystick pointer events from MainMenuManager toggle the "move" bool on
 * the normal crosshair's animator. Fire events from the first-person and third-person raycastfire
 * components set the "fire" trigger and bool and flag a spread. At the next LateUpdate, up to four
 * crosshair pieces are pushed apart by one random amount, and FireStopped later clears the fire
 * bool.
 */
using Assets.Script.Extensions;
using torrelio.ui.mazemilitia;
using UnityEngine;

	namespace Ixnenor.MazeMilitia.Gameplaycode
	{
		public class CrosshairController : MonobehaviorBase
		{
			public RectTransform normalCrossHair;
			public RectTransform fireCrossHair;
			public Animator normalCrosshairAnimator;
			public Animator fireCrosshairAnimator;
			public raycastfire fpsRaycastfire;
			public raycastfire tpsRaycastfire;
			public RectTransform[] crossHairTransforms;

			private int moveId = Animator.StringToHash("move");
			private int fireId = Animator.StringToHash("fire");
			private string fire = "fire";

			private bool _isMoving;
			private Vector3 _anchoredPosition;
			public float randomizerValue = 2f;
			private bool _isFireOn;
			private float _value;

			/// <summary>
			/// Joystick events are subscribed for the component's whole lifetime, while fire events
			/// are subscribed only while it is enabled.
			/// </summary>
			void Start()
			{
				if (MainMenuManager.Instance)
				{
					MainMenuManager.Instance.inGamePlayui.movementJoystick.pointerDown += OnPointerDownEvent;
					MainMenuManager.Instance.inGamePlayui.movementJoystick.pointerUp += OnPointerUpEvent;
				}
			}

			private void OnEnable()
			{
				if (fpsRaycastfire)
				{
					fpsRaycastfire.fireEvent += OnFire;
				}

				if (tpsRaycastfire)
				{
					tpsRaycastfire.fireEvent += OnFire;
				}
				// Pointer events that arrive while the object is inactive update only _isMoving,
				// so the flag is applied to the animator again here.
				normalCrosshairAnimator.SetBool(moveId, _isMoving);
			}

			private void OnDestroy()
			{
				if (MainMenuManager.Instance)
				{
					MainMenuManager.Instance.inGamePlayui.movementJoystick.pointerDown -= OnPointerDownEvent;
					MainMenuManager.Instance.inGamePlayui.movementJoystick.pointerUp -= OnPointerUpEvent;
				}
			}

			private void OnDisable()
			{
				if (fpsRaycastfire)
				{
					fpsRaycastfire.fireEvent -= OnFire;
				}

				if (tpsRaycastfire)
				{
					tpsRaycastfire.fireEvent -= OnFire;
				}
			}

			private void OnPointerDownEvent()
			{
				_isMoving = true;
				if (gameObject.activeInHierarchy)
				{
					normalCrosshairAnimator.SetBool(moveId, true);
				}
			}

			private void OnPointerUpEvent()
			{
				_isMoving = false;
				if (gameObject.activeInHierarchy)
				{
					normalCrosshairAnimator.SetBool(moveId, false);
				}
			}

			private void OnFire()
			{
				_isFireOn = true;
				fireCrosshairAnimator.SetTrigger(fire);
				normalCrosshairAnimator.SetBool(fireId, true);
			}

			public void FireStopped()
			{
				normalCrosshairAnimator.SetBool(fireId, false);
			}

			private void LateUpdate()
			{
				// The spread happens once per fire event. Offsets add to the current
				// anchoredPosition, and this class never moves the pieces back.
				if (_isFireOn)
				{
					// For example, with randomizerValue 2 and _value 1.3, piece 0 moves up 1.3,
					// piece 1 down 1.3, piece 2 left 1.3 and piece 3 right 1.3. Entries past index
					// 3 are left alone.
					_value = Random.Range(0, randomizerValue);

					for (int i = 0; i < crossHairTransforms.Length; i++)
					{
						switch (i)
						{
							case 0:
								_anchoredPosition = crossHairTransforms[i].anchoredPosition;
								_anchoredPosition.y += _value;
								crossHairTransforms[i].anchoredPosition = _anchoredPosition;
								break;
							case 1:
								_anchoredPosition = crossHairTransforms[i].anchoredPosition;
								_anchoredPosition.y -= _value;
								crossHairTransforms[i].anchoredPosition = _anchoredPosition;
								break;
							case 2:
								_anchoredPosition = crossHairTransforms[i].anchoredPosition;
								_anchoredPosition.x -= _value;
								crossHairTransforms[i].anchoredPosition = _anchoredPosition;
								break;
							case 3:
								_anchoredPosition = crossHairTransforms[i].anchoredPosition;
								_anchoredPosition.x += _value;
								crossHairTransforms[i].anchoredPosition = _anchoredPosition;
								break;
						}
					}
					_isFireOn = false;
				}
			}
		}
	}
