/*
 * A lobby row showing a player's name, number and ready state. Enabling resets it to not ready
 * with a blank number, the ready button starts non-interactable, and destroying it removes this
 * object from the network lobby's player list.
 */
using UnityEngine;
using UnityEngine.UI;


public class LobbyPlayerInGame : MonoBehaviour
{
    public Text playerNameText;
    public Text playerNo;
    public Button readyButton;
    public Sprite readySprite;
    public Sprite notReadySprite;

    public void OnReadyClicked(bool isReady)
    {
        readyButton.image.sprite = isReady ? readySprite : notReadySprite ;
        // The button's label is the Text on its first child.
        readyButton.transform.GetChild(0).GetComponent<Text>().text = isReady ? "Ready" : "Not Ready";
    }

    private void SetNumber(int number)
    {
        playerNo.text = number.ToString();
    }

    void OnEnable()
    {
        OnReadyClicked(false);
        playerNo.text = null;
    }

    void Start()
    {
        readyButton.interactable = false;
    }

    void OnDestroy()
    {
        Prototype.NetworkLobby.LobbyManager.s_Singleton.lobbyPlayerList.RemovePlayer(gameObject);
    }
}
