/*
 * Displays one upgrade choice and passes its id to the menu on click, but only if the level given
 * to Initialize had reached the unlock level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeSelector : MonoBehaviour
{
    public Image icon;
    public Image lockIcon;
    public Text unlockText;
    private MainMenu menu;
    private int id;
    private bool locked;

    public void Initialize(Sprite passedIcon, int unlocksAt, int currentLevel, MainMenu passedMenu, int passedID)
    {
        icon.sprite = passedIcon;
        menu = passedMenu;
        id = passedID;
        // At level 4 with unlocksAt 5 it is locked; at level 5 it is open.
        locked = currentLevel < unlocksAt;
        lockIcon.enabled = locked;
        unlockText.enabled = locked;
        unlockText.text = "Unlocks at level : " + unlocksAt.ToString();
    }

    //BUTTON CLICK
    public void Select()
    {
        if (!locked)
            menu.UpdateAttachmentID(id);
    }
}
