/*
 * Keeps the sound and vibration switches as reactive flags that both start true, and writes each
 * later change to PlayerPrefs as 1 or 0.
 */
using System;
using UniRx;
using UnityEngine;


public class Preferences
{
    public static BoolReactiveProperty soundEnabled = new BoolReactiveProperty(true);
    public static BoolReactiveProperty vibrationEnabled = new BoolReactiveProperty(true);

    static Preferences()
    {
        // Skip(1) drops the current value that a ReactiveProperty replays on subscription, so only
        // changes made after it are saved.
        soundEnabled.Skip(1).DoOnSubscribe(() => { Debug.Log("загрузка 3");
                soundEnabled.Value = true; }).Select(b => !b ? 0 : 1).Subscribe(i => PlayerPrefs.SetInt("SoundEnabled", i));
        vibrationEnabled.Skip(1).DoOnSubscribe(() => { Debug.Log("загрузка 4");  
            vibrationEnabled.Value = true; }).Select(b => !b ? 0 : 1).Subscribe(i => PlayerPrefs.SetInt("VibrationEnabled", i));
    }
}
