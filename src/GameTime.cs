/*
 * Gives game code the seconds since the last frame, taken from Unity's Time.deltaTime.
 */
using UnityEngine;

public static class GameTime
{
    public static float DeltaTime => Time.deltaTime;
}
