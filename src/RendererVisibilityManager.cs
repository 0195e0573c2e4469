/*
 * Switches a character's animator and aim IK off while its renderer is off-screen and back on when
 * it is visible. For players other than the local one, it also tells the local player whenever
 * their model enters or leaves view. Unity calls the visibility callbacks for the renderer on this
 * object.
 */
using RootMotion.FinalIK;
using UnityEngine;
using MovementEffects;
using System.Collections.Generic;
using Ixnenor.MazeMilitia.Gameplaycode;

public class RendererVisibilityManager : MonoBehaviour
{
    public Animator animator;
    public AimIK aimik;
    public PlayerManager player;

    private bool _visible = true;

    void LateUpdate()
    {
        // The change is applied only while the player is alive and only when the state differs, so
        // a dead player keeps the state it had.
        if (player.IsAlive() && animator.enabled != _visible)
        {
            animator.enabled = _visible;
            aimik.enabled = _visible;
        }
    }

    void OnBecameInvisible()
    {
        _visible = false;

        if (GameManager.Instance && !player.IsLocalPlayer())
        {   //Make sure player doesnt fire towards enemy without world camera
            Timing.RunCoroutine(SetAutoFireRequired(false));
        }
    }

    void OnBecameVisible()
    {
        _visible = true;

        if (GameManager.Instance && !player.IsLocalPlayer())
        {
            Timing.RunCoroutine(SetAutoFireRequired(true));
        }
        
    }

    /// <summary>
    /// Makes the call at the first coroutine step and then ends; the root GameObject identifies the
    /// player that was seen or lost.
    /// </summary>
    private IEnumerator<float> SetAutoFireRequired(bool required)
    {
        if (GameManager.Instance.LocalPlayer)
        { 
            GameManager.Instance.LocalPlayer.PlayerVisible(transform.root.gameObject, required);
        }
        yield break;
    }
}
