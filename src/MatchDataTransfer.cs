/*
 * Holds static values that outlive scene loads, carrying the menu's selections, bot counts,
 * restart flags and the Firebase app between the menu and matches; attachments is indexed like
 * MainMenu.upgrades.
 */
using UnityEngine;
using Firebase;

public static class MatchDataTransfer 
{
  public static int noOfBots=0;
    public static int skidmarkID;
    public static int neonID;

    public struct attachementContents
    {
        public GameObject skidmarkObject;
        public Material neonMaterial;
    }
    public static bool autoStartMatch;
    public static bool wasAhost;
    public static bool isCustom;
    public static int noOfBotsInLast;
    public static bool firstMatchDone;
    public static bool fireBaseInitialized;
    public static FirebaseApp app;
    public static bool playedFirstGame;
    public static attachementContents[] attachments;
}
