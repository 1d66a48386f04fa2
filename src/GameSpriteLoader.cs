/*
 * Builds Resources paths from numeric IDs and loads sprites. Weapon 12 loads "Sprites/Weapon/12",
 * and animation index 2 with pIsDead true loads "Sprites/States/2_Dead".
 */
using UnityEngine;

public static class GameSpriteLoader
{
    public static Sprite LoadWeaponSprite(int pID) => Resources.Load<Sprite>($"Sprites/Weapon/{pID}");
    public static Sprite LoadItemSprite(int pID) => Resources.Load<Sprite>($"Sprites/Item/{pID}");

    public static Sprite LoadStateSprite(int pPlayerAniIndex, bool pIsDead)
    {
        string dead = pIsDead? "Dead": "Alive";
        return Resources.Load<Sprite>($"Sprites/States/{pPlayerAniIndex}_{dead}");
    }

    public static Sprite LoadIcon(IconTypes pTypes) => Resources.Load<Sprite>($"Sprites/Icon/{(int)pTypes}");
}
