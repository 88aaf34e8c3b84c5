/*
 * Adds lines to a message feed by spawning the textInfo prefab under contentHolder and sending it
 * rich text: the host's name for players who are not hosting, kill messages and join messages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfoController : MonoBehaviour {

      public GameObject textInfo;
    public Transform contentHolder;

    public string[] killedWords;

    // Use this for initialization
    void Start() {
        StartCoroutine(WhoIsTheHost());
    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Polls once per frame until a MatchManager exists and its hostName is set, then announces the
    /// host only where this player is not the host.
    /// </summary>
    IEnumerator WhoIsTheHost() {
        MatchManager man = FindObjectOfType<MatchManager>();

        while (man == null) {
            man = FindObjectOfType<MatchManager>();
            yield return null;
        }

        while (man.hostName == null)
            yield return null;
        
        if (!man.AmIaHost()) {
            ShowHostName(man.hostName);
        }

        yield return null;
    }

    public void ShowHostName(string who) {
        GameObject temp = Instantiate(textInfo, Vector3.zero, Quaternion.identity);
        temp.transform.SetParent(contentHolder, false);
        temp.SendMessage("SetText", "This Game is hosted by <color=#FFCC00>" + who + "</color> ");
    }

    public void AddNewDeath(string who,string by) {
        GameObject temp = Instantiate(textInfo, Vector3.zero, Quaternion.identity);
        temp.transform.SetParent(contentHolder, false);
        // The int overload of Random.Range excludes its upper bound, so any entry of killedWords
        // can be chosen.
        temp.SendMessage("SetText", "<color=#00ffffff>" + by + "</color> " + killedWords[Random.Range(0,killedWords.Length)] + " <color=#a52a2aff>" + who + "</color>" );
    }

    public void NewPlayerConnected(string playerName) {
        GameObject temp = Instantiate(textInfo, Vector3.zero, Quaternion.identity);
        temp.transform.SetParent(contentHolder, false);
        temp.SendMessage("SetText", "<color=#FFCC00>" + playerName + "</color>" + " has joined the game");
    }

}
