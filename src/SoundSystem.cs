/*
 * Entry point for game audio. PlaySoundGlobal hands a named sound with its pitch and position to
 * PhotonSoundManager, and PlaySoundLocal hands a name to LocalSoundManager. Each static SoundUtil
 * property wraps one sound name and is created once, so every access returns the same instance;
 * DeathView and DayResultView call PlayLocal on them.
 */
using UnityEngine;

public static class SoundSystem
{
    public static void PlaySoundGlobal(string pSoundName, float pPitch, Vector3 pPosition)
    {
        // The manager is looked up through GetOrFind on every call; no reference is kept in this
        // class.
        UnitySingletonHelper<PhotonSoundManager>.GetOrFind().PlaySoundGlobal(pSoundName, pPitch, pPosition);
    }

    public static void PlaySoundLocal(string pSoundName)
    {
        UnitySingletonHelper<LocalSoundManager>.GetOrFind().PlaySoundLocal(pSoundName);
    }


    //Mission 
    public static SoundUtil Mission_ConditionClear { get; } = new SoundUtil("Mission_ConditionClear");
    public static SoundUtil Mission_Deposit { get; } = new SoundUtil("Mission_Deposit");

    //Player

    public static SoundUtil Player_Hit { get; } = new SoundUtil("Player_Hit");
    public static SoundUtil Player_Walk { get; } = new SoundUtil("Player_Walk");
    public static SoundUtil Player_Roll { get; } = new SoundUtil("Player_Roll");

    //Fire

    public static SoundUtil Fire_SMG { get; } = new SoundUtil("Fire_SMG");
    public static SoundUtil Fire_Rifle { get; } = new SoundUtil("Fire_Rifle");
    public static SoundUtil Fire_Sniper { get; } = new SoundUtil("Fire_Sniper");
    public static SoundUtil Fire_ShotgunA { get; } = new SoundUtil("Fire_ShotgunA");
    public static SoundUtil Fire_ShotgunB { get; } = new SoundUtil("Fire_ShotgunB");

    //Reload
    public static SoundUtil Reload_Pistol { get; } = new SoundUtil("Reload_Pistol");
    public static SoundUtil Reload_Rifle { get; } = new SoundUtil("Reload_Rifle");
    public static SoundUtil Reload_Sniper { get; } = new SoundUtil("Reload_Sniper");
    public static SoundUtil Reload_Shotgun { get; } = new SoundUtil("Reload_Shotgun");

    //Zombie
    public static SoundUtil Zombie_Hit { get; } = new SoundUtil("Zombie_Hit");
    public static SoundUtil Zombie_Dead { get; } = new SoundUtil("Zombie_Dead");

    //UI
    public static SoundUtil UI_Touch { get; } = new SoundUtil("UI_Touch");
    public static SoundUtil UI_Cat { get; } = new SoundUtil("UI_Cat");
    /// <summary>
    /// Listed with the UI sounds; DeathView plays it when the death screen shows.
    /// </summary>
    public static SoundUtil Player_Dead { get; } = new SoundUtil("Player_Dead");
    public static SoundUtil NoAmmo { get; } = new SoundUtil("NoAmmo");
    /// <summary>
    /// DayResultView plays this each time its panel shows.
    /// </summary>
    public static SoundUtil Day_Switch { get; } = new SoundUtil("Day_Switch");

    public static SoundUtil Gate_Close { get; } = new SoundUtil("Gate_Close");    
    public static SoundUtil Gate_Warning { get; } = new SoundUtil("Gate_Warning");    

}
