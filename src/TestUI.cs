/*
 * Connects to Photon with the project's PUN settings as soon as this object wakes.
 */
using Photon.Pun;
using UnityEngine;

public class TestUI : MonoBehaviour
{

    private void Awake()
    {
        PhotonNetwork.ConnectUsingSettings();
    }

}
