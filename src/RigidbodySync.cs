/*
 * Keeps a physics body's velocity and angular velocity matched across the network. Each client
 * copy runs a send loop, but only the local player's copy sends its velocities to the server
 * through a command. The server stores them in SyncVars, whose hooks then write them into every
 * client's rigidbody. The position and rotation hooks are empty, so position and rotation are not
 * applied on receipt.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class RigidbodySync : NetworkBehaviour
{
    #region Cache

    // can also be set in the inspector
    [SerializeField]
    Rigidbody _rigidbody;

    // Quaternion.identity is a variable that stores the default or identity rotation of a GameObject that has no rotation
    Quaternion _currentRotation = Quaternion.identity;

    // the _targetPostion will only change on the server
    [SyncVar(hook = "SetRigidbodyPosition")]
    Vector3 _targetPosition;

    [SyncVar(hook = "SetRigidbodyRotation")]
    Quaternion _targetRotation;

    [SyncVar(hook = "SetRigidbodyVelocity")]
    Vector3 _velocity = Vector3.zero;

    [SyncVar(hook = "SetRigidbodyAngularVelocity")]
    Vector3 _angularVelocity = Vector3.zero;

    #endregion 

    #region Network Lifecycle

    public override void OnStartClient()
    {
        // call the base version of this method
        base.OnStartClient();

        // Runs on every client copy; remote copies keep looping but send nothing, because
        // SendSyncData checks isLocalPlayer.
        StartCoroutine(DataSenderCoroutine());
    }

    void SetRigidbodyPosition(Vector3 position) { }

    void SetRigidbodyRotation(Quaternion rotation) { }

    /// <summary>
    /// Runs on clients when the server changes the SyncVar, overwriting the physics velocity of
    /// copies other than the local player's with what the owning player sent.
    /// </summary>
    void SetRigidbodyVelocity(Vector3 velocity) { if (!isLocalPlayer) _rigidbody.velocity = velocity; }

    void SetRigidbodyAngularVelocity(Vector3 angularVelocity) { if (!isLocalPlayer) _rigidbody.angularVelocity = angularVelocity; }

    #endregion

    #region Commands 

    float t;

    [Command]
    void CmdSyncRigidbody(Vector3 velocity, Vector3 angularVelocity)
    {
        _velocity = velocity;
        _angularVelocity = angularVelocity;
    }

    [Command]
    void CmdSyncRigidbodyPositionRotation(Vector3 position, Quaternion rotation)
    {
        _targetPosition = position;
        _targetRotation = rotation;
    }

    #endregion

    #region Client

    /// <summary>
    /// Seconds between sends; 0.02 gives about 50 commands per second from the local player.
    /// </summary>
    public float sendInterval = 0.02f;
    Vector3 _currentPosition;

    #endregion

    void SendSyncData()
    {
        // if the user executing the coroutine is a local player
        // execute
        if (isLocalPlayer)
        {
            CmdSyncRigidbody(_rigidbody.velocity, _rigidbody.angularVelocity);
        }
    }

    // Use this for initialization
    void Start()
    {
        // set the _currentRotation rotation to the current rotation 
        _currentRotation = _rigidbody.rotation;
        _currentPosition = _rigidbody.position;
        DebugHelper.Log( "Start Called", GetType().Name);
    }

    // coroutine that sends the rigidbody's velocities to the server every sendInterval seconds
    IEnumerator DataSenderCoroutine()
    {
        DebugHelper.Log("Data Sender Started", GetType().Name);
       
        while (true)
        {
            SendSyncData();
            yield return new WaitForSeconds(sendInterval);
        }
    }
}
