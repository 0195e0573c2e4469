/*
 * A MonoBehaviour whose Start and Update bodies are empty.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class FBAppInvite : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
