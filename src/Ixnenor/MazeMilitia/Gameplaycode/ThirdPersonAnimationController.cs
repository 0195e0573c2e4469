/*
 * Drives a third-person character's two movement blend parameters from how the player actually
 * moved, and toggles its aim IK on movement input, death and respawn. Each LateUpdate samples the
 * position at most once per updateTime, projects the displacement onto the player's right and
 * forward axes, smooths it, and turns it into velocity. That velocity is scaled by thresholds and
 * written to the animator as X and Y, with a per-step change limit. Initialize must run first: it
 * finds the components, gives this instance its own override controller copy, and subscribes to
 * player events that OnDestroy removes.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;


namespace Ixnenor.MazeMilitia.Gameplaycode{
    public class ThirdPersonAnimationController : MonoBehaviour
    {
        public Transform myTransform;
    	public Animator animator;
    	public AnimatorOverrideController overrideController;
    	public SkinnedMeshRenderer bodySkin;
    	public bool isAimIkToggleEnabled;
    	public PlayerManager player; 
        RootMotion.FinalIK.AimIK _aimIk;
    	float _speedIncreaseTime;
    	bool _isRegisteredOnce;
    	Vector2 deltaPosition;
    	Vector3 _playerPosition;
    	Vector3 _lastPosition = Vector3.zero;
    	Vector3 worldDeltaPosition;
        Vector2 velocity;
    	Vector2 smoothDeltaPosition = Constants.vector3Zero;
    	float _deltaTime;

        float dx  ;
        float dy ;
        
    	float xValue;
    	float yValue;

    	float lastxValue;
    	float lastyValue;
        /// <summary>
        /// Changes smaller than this are not sent to the animator.
        /// </summary>
        public float minDifferenceToUpdateAnimator  = .01f;
    	float valueDifference; 

    	/// <summary>
    	/// Step size used when a change exceeds the threshold difference; with 0.2 here, a jump
    	/// from 0 to 0.8 moves only to 0.2 on this pass.
    	/// </summary>
    	public float maxXIncrement;
    	public float maxYIncrement;
        public float xThreshold = 1.5f;
        public float yThreshold = 1.5f;
        public float ythresholdDifferenceToUpdateAnimator = .1f;
        public float xthresholdDifferenceToUpdateAnimator = .1f;

    	public float maxXValue = 1.25f;
    	public float maxYValue = 1.25f;


        float _lastUpdateTime;
        float _lastSampleTime;
        /// <summary>
        /// Roughly 30 samples per second.
        /// </summary>
        public float updateTime = .033333f;

        void OnMovementDetected(float xInput,float yInput){
    		// The ternary enables aim IK exactly when horizontal input is nonzero and writes only
    		// when the state differs. For example, enabled with input 0 makes the condition true
    		// and turns it off, and disabled with input 2 also makes it true and turns it on.
    		if(isAimIkToggleEnabled && _aimIk!=null  && (_aimIk.enabled != (xInput  ==0)? false: true)){
    			_aimIk.enabled = xInput  ==0? false: true;
    		}
    	}

    	void OnPlayerDied(){
    		if(gameObject.activeInHierarchy)
    			EnableAimIk (false);
    	}

    	public void OnGameRestart(){
            DebugHelper.Log(gameObject);
            if(gameObject.activeInHierarchy)
    			EnableAimIk (true);
    	}

    	void OnPlayerSpawned(){
    		if(gameObject.activeInHierarchy)
    			OnGameRestart ();
    	}

    	public void SetRuntimeAnimatorController(RuntimeAnimatorController runTimeAnimatorController){
    		animator.runtimeAnimatorController = runTimeAnimatorController;
    	}

    	public void SetDefaultRuntimeAnimatorController(){
            if(animator.runtimeAnimatorController != overrideController)
    		  animator.runtimeAnimatorController = overrideController;
    	}

    	public void EnableAimIk(bool isEnable){
    		if(_aimIk!=null && _aimIk.enabled != isEnable)
    			_aimIk.enabled = isEnable;
    	}

    	public void SetTrigger(string trigger){
    		animator.SetTrigger (trigger);
    	}
        
    	public void Initialize(){
            _aimIk = GetComponent<RootMotion.FinalIK.AimIK> ();
    		if(animator == null)
                animator = GetComponent<Animator> ();
    		animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
    		// Cloning keeps override changes away from the shared asset and other players;
    		// overrideController then refers to the clone, which
    		// SetDefaultRuntimeAnimatorController restores.
    		AnimatorOverrideController tempOverrideController = Instantiate(overrideController);
    		animator.runtimeAnimatorController = tempOverrideController;

    		_speedIncreaseTime = player.fpsController.speedIncreaseTime;
    		overrideController = tempOverrideController;
    		player.fpsController.movementInputDetected += OnMovementDetected;
    		player.playerDied += OnPlayerDied;
    		player.playerRespawned += OnPlayerSpawned;
    	}

    	void SetAnimationParams(){
            // _lastUpdateTime moves only here, so once updateTime has passed without a write, the
            // following passes sample every frame until one happens.
            _lastUpdateTime = Time.time;
            // Clamping comes after any step limit; e.g. a yValue of 2 becomes 1.25.
            xValue  = FastImplementations.Clamp (xValue, -maxXValue, maxXValue);
            yValue  = FastImplementations.Clamp (yValue, -maxYValue, maxYValue);
    		lastxValue = xValue;
    		lastyValue = yValue;
    		animator.SetFloat (Constants.XFloatId, xValue );
    		animator.SetFloat (Constants.YFloatId, yValue );
    	}
    		
	    void Awake () {
            myTransform = transform;
	        _aimIk = GetComponent<RootMotion.FinalIK.AimIK>();
     	 	bodySkin.updateWhenOffscreen = false;   
                     
             _lastUpdateTime = Time.time;
        }

	    void LateUpdate () {
            // The first pass only records a starting position and time.
            if (_lastPosition == Constants.vector3Zero) {
                _lastPosition = player.transform.position;
                _lastSampleTime = Time.time;
                return;
    		}

            if (player.IsAlive () && animator.enabled ) {
                if (Time.time - _lastUpdateTime < updateTime) {
                    return;
                }
    			_deltaTime = Time.time - _lastSampleTime;
    			_playerPosition = player.transform.position;
                worldDeltaPosition = _playerPosition;
            worldDeltaPosition.x -= _lastPosition.x;worldDeltaPosition.y-= _lastPosition.y;worldDeltaPosition.z-=_lastPosition.z;

                // Projecting onto the player's own axes gives sideways movement (x) and forward
                // movement (y) in its local frame.
                dx = FastImplementations.Dot (player.transform.right, worldDeltaPosition);
                dy = FastImplementations.Dot (player.transform.forward, worldDeltaPosition);

                deltaPosition.x = dx;
                deltaPosition.y = dy;

                // The blend factor is elapsed time over 0.15 s, capped at 1; a 0.033 s gap moves
                // the smoothed value 22% toward the new sample.
                smoothDeltaPosition = FastImplementations.V2Lerp (smoothDeltaPosition, deltaPosition, FastImplementations.Min (1.0f, _deltaTime / 0.15f));
                
                // A near-zero interval keeps the previous velocity instead of dividing by it.
                if (_deltaTime > 0.00001f) {
                    velocity = smoothDeltaPosition;
                    velocity.x /=  _deltaTime;
                    velocity.y /=  _deltaTime;
                }

                
                xValue = velocity.x / xThreshold;
                // Backward movement is divided by half the threshold: with yThreshold 1.5, both 3
                // units/s forward and 1.5 units/s backward give a magnitude of 2 before clamping.
                yValue = velocity.y / (velocity.y>0? yThreshold: yThreshold /2);

               valueDifference= FastImplementations.Abs ( yValue  - lastyValue) ;
                // Only one axis is rate-limited per pass. y is checked first, and x only when y
                // barely changed; when y is written, x goes out as computed, clamped but not
                // stepped.
                if(valueDifference>minDifferenceToUpdateAnimator){
                    if(valueDifference > ythresholdDifferenceToUpdateAnimator)
                        yValue = lastyValue +  maxYIncrement * (yValue < lastyValue ? -1:1);
    				SetAnimationParams ();
    			}else{
                    valueDifference = FastImplementations.Abs (xValue  - lastxValue);
                    if(valueDifference > minDifferenceToUpdateAnimator){ 
                        if(valueDifference > xthresholdDifferenceToUpdateAnimator)
                            xValue =  lastxValue + maxXIncrement * (xValue<lastxValue?-1:1);
    					SetAnimationParams ();
    				}
    			}
    			// The baseline advances only when a sample is actually taken.
    			_lastPosition = _playerPosition;
    			_lastSampleTime = Time.time;

    		}
        }

    	void OnDestroy(){
    		if(player!=null){
    			player.fpsController.movementInputDetected -=OnMovementDetected;
    			player.playerDied -= OnPlayerDied;
    			player.playerRespawned -= OnPlayerSpawned;
    		}
    	}

	}
}
