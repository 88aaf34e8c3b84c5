/*
 * Shows one message on its label, written by whichever method the HUD calls, and destroys its own
 * object lifeTime seconds after it starts.
 */
using UnityEngine;
using UnityEngine.UI;

//RECEIVES THE HUD'S MESSAGES, SHOWS THEM AND GOES AWAY
public class Notifier : MonoBehaviour
{
    public Text label;
    public float lifeTime = 3f;

    void Start()
    {
        // The countdown begins at Start, so a copy under an inactive parent waits until it becomes
        // active.
        Destroy(gameObject, lifeTime);
    }

    public void EnemyKilled(string nameOfKilled)
    {
        label.text = "You killed " + nameOfKilled;
    }

    public void PlayerKilled(string nameOfKiller)
    {
        label.text = "Killed by " + nameOfKiller;
    }

    public void PowerUpNotifier(PowerUp.PowerUpTypes type)
    {
        label.text = type.ToString() + " picked up";
    }

    public void Combo(string comboText)
    {
        label.text = comboText;
    }
}
