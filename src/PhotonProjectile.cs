/*
 * Two serialized limits that default to 1000 and can be edited in the Inspector.
 */
using Photon.Pun;
using UnityEngine;

public class PhotonProjectile : MonoBehaviour
{
    [SerializeField] private float XMaxValue = 1000;
    [SerializeField] private float YMaxValue = 1000;
}
