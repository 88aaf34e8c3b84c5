/*
 * Fills one leaderboard row's texts and can recolor its background to mark it as the player's row.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardTab : MonoBehaviour {

    public Text name, pos, kills, deaths;
    public Image bg;

    public Color bgColor = Color.green;

    public void UpdateInfo(string p , string n, string k, string d) {
        // A null argument leaves that column unchanged, which allows partial updates.
        if(n!=null)
        name.text = n;
        if (p != null)
            pos.text = p;
        if (k != null)
            kills.text = k;
        if (d != null)
            deaths.text = d;
    }

    public void isPlayer() {

        bg.color = bgColor;
    }
}
