/*
 * Describes one animation clip: its frames, playback rate, whether it loops, and the state name it
 * plays under.
 */
using UnityEngine;

[System.Serializable]
public class AniClip
{
    public Sprite[] Sprites;
    public short FramePerSecond;
    public bool Loop;
    public string StateName;
}
