/*
 * Broadcasts the owning player's pro pack status to all clients by RPC. Copies the local client
 * does not own hand received status to the Mediator. Ownership is set from photonView.isMine in
 * Start.
 */
using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine;

public class PropackEffectorPhoton : Photon.PunBehaviour, Ixnenor.MazeMilitia.Gameplaycode.IPropackEffectParticipant, Ixnenor.MazeMilitia.Gameplaycode.IPlayerParticipant
{
    bool _isLocalPlayer;
    string receivePropackStatusMethodName = "ReceivePropackStatus";

    public PropackEffectorMediator Mediator { get; set; }

    public bool IsAI { get; set; }

    public bool IsLocalPlayer()
    {
        return _isLocalPlayer;
    }

    [PunRPC]
    public void ReceivePropackStatus(bool enabled)
    {
        if (IsLocalPlayer())
            return;

        Mediator.ReceivePropackStatus(enabled);
    }


    public void SendPropackStatus(bool enabled)
    {
        SendPropackStatusMethod(enabled);
    }

    void SendPropackStatusMethod(bool enabledPropack)
    {
        if (IsLocalPlayer())
        {
            // Sent to All without buffering, so clients that join later get nothing until it is
            // sent again.
            photonView.RPC(receivePropackStatusMethodName, PhotonTargets.All, enabledPropack);
        }
    }


    void Start()
    {
        _isLocalPlayer = photonView.isMine;
    }
}
