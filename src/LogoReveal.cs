/*
 * Plays the logo movie full screen on start, on black, with playback controls hidden.
 */
using UnityEngine;

public class LogoReveal : MonoBehaviour
{
	void Start ()
    {
        Handheld.PlayFullScreenMovie("ixnenorlogoreveal.mp4", Color.black, FullScreenMovieControlMode.Hidden);
    }
}
