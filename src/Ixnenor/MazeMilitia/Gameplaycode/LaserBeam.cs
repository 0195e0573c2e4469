/*
 * Casts a ray every late frame for the local player, and reports what it hits to the player
 * manager so that it can auto-fire. The ray starts either from the crosshair's screen centre
 * through the camera or from the laser line's own position and facing. In third-person camera mode
 * it also draws a short line renderer along the laser and keeps the aim crosshair hidden. Three
 * things guard the crosshair's visibility: its current state, whether the last ray hit anything,
 * and whether the world map hid it. Camera mode changes arrive through a GameManager event, which
 * is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
public class LaserBeam : MonoBehaviour
{
	public Transform myTransform;
	public float range = 50f;
	public LayerMask maskForOpponentDetectingRaycast;

	public System.Action scriptDisable;

	public float laserStartWidth=0.1f;
	public float laserEndWidth=0.1f;

	public float laserStartWidthTopView=0.2f;
	public float laserEndWidthTopView=0.2f;
	
	public bool showLaserInThirdPerson;

	public float laserlengthInPercentage = 20f;

	public RectTransform crossHairRectTransform;

	/// <summary>
	/// Assigning a line caches its LineRenderer and applies the default widths; AdjustLaserSize
	/// later swaps in the top-view widths in third person.
	/// </summary>
	public Transform Line
	{
		get { return _line; }
		set 
		{			
			_line = value;
			if(_line)
			{
				_lineRenderer = _line.GetComponent<LineRenderer>();
				SetSizeOfLine(laserStartWidth,laserEndWidth);
			}
		}
	}

	public bool turnAutoFireOn = true;

	[SerializeField]
	private bool _isAutoFireOn = true; 
	public bool IsAutoFireOn
	{
		get { return _isAutoFireOn; }
		set { _isAutoFireOn = value; }	
	}

	private LineRenderer _lineRenderer;
	private Light _light;
	private Transform _line;
	
	private CoroutineHandle _rayShooter;
	private GameObject _laserLightObject;

	private bool _isAimCrossHairDisabledOnMinimapSwitch = false;

	private bool _aimCrossHairCurrentStatus = true;
	private bool _crosshairNextStatus;
	private bool _cameraManagerAvailable;
	
	
	private Vector3 _laserEndPointPosition;
	private Vector3 _tempLaserDirection;
	private float _tempMultiplier;

	private Vector3 _tempRayDirection;
	private float _tempInaccuracy;
	private Vector3 _temp;

	public Camera raycastCamera;

	public float inAccuracy;
	private bool _addingAccuracy;

	public PlayerManager playerManager;

	public float laserEndLocalscaleMultiplier = 0.02f;

	/// <summary>
	/// Showing the world map hides a visible crosshair and records that it did so. Hiding the map
	/// clears that record before re-enabling, because ChangeAimCrossHairState refuses every change
	/// while the record is set.
	/// </summary>
	public void OnMinimapSwitched(bool DisableWorldMap)
	{
		if(!DisableWorldMap && _aimCrossHairCurrentStatus )
		{
			EnableAimCrossHair(false);
			_isAimCrossHairDisabledOnMinimapSwitch = true;
		}
		else if(DisableWorldMap  && _isAimCrossHairDisabledOnMinimapSwitch )
		{
			_isAimCrossHairDisabledOnMinimapSwitch = false;
			EnableAimCrossHair(true);
		}
	}



	void AdjustLaserSize()
	{
		float startWidth = laserStartWidth;
		float endWidth = laserEndWidth;

		if(CameraManager.Instance && (int)CameraManager.Instance.cameraMode == (int)CameraMode.ThirdPerson)
		{
			startWidth = laserStartWidthTopView;
			endWidth = laserEndWidthTopView;
		}

		SetSizeOfLine(startWidth, endWidth);
	}

	

	void OnCameraModeChanged()
	{

		AdjustLaserSize();
		EnableAimCrossHair(true, true);
	}
	
	public void OnPlayerDied()
	{
		EnableAimCrossHair(false, true);
	}
	public void OnPlayerRespawned()
	{
		EnableAimCrossHair(true, true);
	}

	public void SwitchAutoFireOn(bool on)
	{
		turnAutoFireOn = on;
	}

	public void EnableLaser(bool isEnable)
	{
		if(Line)
			Line.gameObject.SetActive(isEnable);		
	}

	public void SetSizeOfLine(float startWidth, float endWidth)
	{
		if(_lineRenderer)
			_lineRenderer.SetWidth(startWidth, endWidth);
	}

	private bool _isAimCrossHairEnablingAllowed = true;

	public void EnableAimCrossHair(bool enable, bool compulsary=false)
	{
		// compulsary skips the comparison with the current state, but ChangeAimCrossHairState
		// still ignores a request that matches it. In third person, the requested state is always
		// overridden to hidden.
		if(_aimCrossHairCurrentStatus != enable ||compulsary)
		{
			_cameraManagerAvailable = CameraManager.Instance;
			if(_cameraManagerAvailable && (int)CameraManager.Instance.cameraMode == (int)CameraMode.ThirdPerson)
				_crosshairNextStatus = false;
			else 
				_crosshairNextStatus = enable;
			
			ChangeAimCrossHairState(_crosshairNextStatus);

		}
	}

	void ChangeAimCrossHairState(bool enable)
	{
		// While the last ray missed or the world map hid the crosshair, nothing changes here, so
		// hiding is blocked as well as showing.
		if(crossHairRectTransform && _aimCrossHairCurrentStatus != enable && _isAimCrossHairEnablingAllowed && !_isAimCrossHairDisabledOnMinimapSwitch)
		{
			crossHairRectTransform.gameObject.SetActive(enable);
			_aimCrossHairCurrentStatus = enable;		
		}
	}

	private void SetLaserLineParameters(RaycastHit _hit)
	{
		if((int)CameraManager.Instance.cameraMode == (int)CameraMode.ThirdPerson)
		{
			if(!_lineRenderer.enabled)
				_lineRenderer.enabled = true;
			_lineRenderer.SetPosition(0, Line.position);
			_laserEndPointPosition = _hit.point;
			_laserEndPointPosition = Line.position;
			_tempLaserDirection = FastImplementations.GetNormalize(Line.forward);
			_tempMultiplier = _hit.distance;
			_tempMultiplier *= laserlengthInPercentage/100;
			_laserEndPointPosition.x += _tempLaserDirection.x * _tempMultiplier;
			_laserEndPointPosition.y += _tempLaserDirection.y * _tempMultiplier;
			_laserEndPointPosition.z += _tempLaserDirection.z * _tempMultiplier;
			_lineRenderer.SetPosition(1, _laserEndPointPosition);
		}
		else
		{
			if(_lineRenderer.enabled)
				_lineRenderer.enabled = false;
		}
	}

	Ray GetCorrectRay()
	{
		_addingAccuracy = false;
		Ray _ray ;
		// Outside third person the ray goes through the centre of the crosshair's screen
		// rectangle. In third person it follows the laser line, and with no CameraManager it
		// follows the first-person camera transform.
		if(CameraManager.Instance)
		{
			if((int)CameraManager.Instance.cameraMode != (int)CameraMode.ThirdPerson)
				_ray = raycastCamera.ScreenPointToRay(Utility.RectTransformToScreenSpace(crossHairRectTransform).center);			
			else
			{
				_ray = new Ray(Line.position,Line.forward);
			}
		}
		else
		{
			_ray = new Ray(playerManager.fpsController.mycamera.position, playerManager.fpsController.mycamera.forward);
		}
		if(_addingAccuracy)
		{
			_tempRayDirection = _ray.direction;
			_tempInaccuracy = Random.Range(-inAccuracy,inAccuracy);
			_temp = myTransform.up;
			_tempRayDirection.x += _temp.x * _tempInaccuracy;
			_tempRayDirection.y += _temp.y * _tempInaccuracy;
			_tempRayDirection.z += _temp.z * _tempInaccuracy;

			_tempInaccuracy = Random.Range(-inAccuracy,inAccuracy);
			_temp = myTransform.right;
			_tempRayDirection.x += _temp.x * _tempInaccuracy;
			_tempRayDirection.y += _temp.y * _tempInaccuracy;
			_tempRayDirection.z += _temp.z * _tempInaccuracy;
			
			_ray.direction = _tempRayDirection;
		}
		return _ray;
	}

	public Ray ray;
	private RaycastHit _hit;
	public RaycastHit hitForFire;
	public RaycastHit _tempHit = new RaycastHit();
	/// <summary>
	/// Copies _tempHit, which is created as an empty RaycastHit, into hitForFire.
	/// </summary>
	public void ResetFireRaycastHit()
	{
		hitForFire = _tempHit;
	}

	private bool _rotationApplied;
	private void ShootRay()
	{
		if(playerManager.IsLocalPlayer()){
			_rotationApplied = false;
			if(playerManager.IsAlive() && Line!=null)
			{
				ray = GetCorrectRay();
				// The ray reaches 20 units past range. Hits in that margin still update hitForFire
				// and the line, but they do not trigger auto-fire, which also needs both auto-fire
				// flags on.
				if(Physics.Raycast(ray, out _hit, range + 20f, maskForOpponentDetectingRaycast))
				{
					if(_hit.collider)
					{
						_isAimCrossHairEnablingAllowed = true;
						if(IsAutoFireOn && turnAutoFireOn && _hit.distance<range)
						{
							playerManager.OnLaserHitSomething(_hit.collider);
						}
						_rotationApplied =true; 
						if(_lineRenderer != null && _lineRenderer.gameObject.activeInHierarchy)
						{
							SetLaserLineParameters(_hit);
						}
					}
					// hitForFire keeps the latest hit for firing, and _hit is reset to the empty
					// RaycastHit so that no stale collider remains in it.
					hitForFire = _hit;
					_hit = _tempHit;
				}
				else
				{
					// A miss clears hitForFire and blocks crosshair changes until the next hit.
					hitForFire = _tempHit;
					_isAimCrossHairEnablingAllowed = false;
					if(_lineRenderer !=null && _lineRenderer.enabled)
					{
						_lineRenderer.enabled = false;
					}
				}
			}
			else
			{
				if(_lineRenderer!=null)
				{
					if(_lineRenderer.enabled)
					{
						_lineRenderer.enabled = false;
					}
				}
			}
		}
	}

	void Awake()
	{
		myTransform = transform;
		// crossHairRectTransform must be assigned before Awake, because the initial status is read
		// from whether it is active in the hierarchy.
		_aimCrossHairCurrentStatus = crossHairRectTransform.gameObject.activeInHierarchy;
	}

	IEnumerator Start ()
	{
		// Waits two frames, then polls until GameManager.Instance exists, before reading the
		// auto-fire setting and subscribing to camera mode changes.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		while(GameManager.Instance == null)
		{
			yield return null;
			yield return null;
		}
		IsAutoFireOn = GameManager.Instance.AutoFireOn;
		
		GameManager.cameraModeChanged += OnCameraModeChanged;
	}

	void OnDisable()
	{
		OnScriptDisable();
	}

	protected virtual void OnScriptDisable()
	{

		if (scriptDisable != null)
			scriptDisable();
	}

	void OnDestroy()
	{
		GameManager.cameraModeChanged -= OnCameraModeChanged;
	}
	void LateUpdate()
	{
		// Because || short-circuits, CameraManager.Instance is read only when autoFireRequired is
		// false. When neither condition holds, the line is hidden instead of a ray being cast.
		if(playerManager.autoFireRequired || (int)CameraManager.Instance.cameraMode == (int)CameraMode.ThirdPerson)
		{
			ShootRay();
		}
		else
		{
			if(_lineRenderer != null)
			{
				if(_lineRenderer.enabled)
				{
					_lineRenderer.enabled = false;
				}
			}
		}
	}

	IEnumerator<float> Shoot()
	{
		while(true)
		{
			ShootRay();
			yield return 0.0f;
		}
	}
	

}
}
