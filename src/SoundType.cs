/*
 * Names sound channels: one for effects and four for voice.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public enum SoundType
{
    SFX,
    Voice,
    Voice2,
    Voice3,
    Voice4
}
