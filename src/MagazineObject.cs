/*
 * Shows the magazine UI when the local player's own character enters this trigger and hides it on
 * exit. Other players' characters and non-player colliders are ignored, so each client's UI
 * follows only its own player.
 */
using Photon.Pun;
using UnityEngine;

public class MagazineObject : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") == false)
        {
            return;
        }

        if (collision.GetComponent<PhotonView>().IsMine == false)
        {
            return;
        }

        FindObjectOfType<MagazineUI>().Show();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") == false)
        {
            return;
        }

        if (collision.GetComponent<PhotonView>().IsMine == false)
        {
            return;
        }

        FindObjectOfType<MagazineUI>().Hide();
    }
}
