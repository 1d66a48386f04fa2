/*
 * Asset listing the clips that AniPlayer.SetAni loads, one per state name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AniSet", menuName = "AniSet", order = 0)]
public class AniSet : ScriptableObject
{
    public List<AniClip> Clips;
}
