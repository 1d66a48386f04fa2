/*
 * Declares one call that looks for and returns a GameObject.
 */
using UnityEngine;
public interface IDetector
{
    GameObject TryDetect();
}
