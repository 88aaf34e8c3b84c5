/*
 * Handles quick play from the menu. QuickJoin stores the status text and cancel button, then the
 * Join coroutine spins the loading icon for searchTime seconds before hosting. CancelGame stops
 * that routine and shuts down whatever network side is running. A set reconnect flag makes Update
 * restart the client whenever it is not connected.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Mirror;

public class CustomNetworkManager : NetworkManager
{
    public float searchTime = 2f;
    public float iconSpeed = 360f;
    private Coroutine joinRoutine;
    private Text joinStatus;
    private Button cancelButton;
    private bool reconnect;

    //QUICK PLAY: THIS BUILD REACHES ONLY THIS PROCESS, SO AFTER LOOKING FOR A GAME IT HOSTS ONE
    public void QuickJoin(RectTransform loadingIcon, Text status, bool isCustom, Button cancel)
    {
        MatchDataTransfer.isCustom = isCustom;
        joinStatus = status;
        cancelButton = cancel;
        cancelButton.interactable = true;
        joinRoutine = StartCoroutine(Join(loadingIcon));
    }

    IEnumerator Join(RectTransform loadingIcon)
    {
        float searched = 0;
        joinStatus.text = "Looking for a game...";
        // searched grows by each frame's time, so with 1/30 s frames and a searchTime of 2 the
        // icon turns for 60 frames, clockwise at 360° per second.
        while (searched < searchTime)
        {
            loadingIcon.Rotate(0, 0, -iconSpeed * Time.deltaTime);
            searched += Time.deltaTime;
            yield return null;
        }
        joinStatus.text = "Hosting a new game...";
        cancelButton.interactable = false;
        StartHost();
    }

    public void CancelGame()
    {
        StopCoroutine(joinRoutine);
        joinStatus.text = "";
        cancelButton.interactable = false;
        JustDisconnectIt();
    }

    public void JustDisconnectIt()
    {
        // A host is stopped as a whole, server and client together; a plain client is stopped
        // alone; with neither active, nothing happens.
        if (NetworkServer.active)
            StopHost();
        else if (NetworkClient.active)
            StopClient();
    }

    public void DoTheReconnect(bool passed)
    {
        reconnect = passed;
    }

    void Update()
    {
        // Retries StartClient every frame while the flag stays set and no connection is up.
        if (reconnect && !NetworkClient.isConnected)
            StartClient();
    }

    public void DisconnectTheScene()
    {
        // offlineScene is "Menu" in the scenes Scenes builds.
        SceneManager.LoadScene(offlineScene);
    }
}
