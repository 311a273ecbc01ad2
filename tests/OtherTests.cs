/*
 * Exercises assorted scene features through the SceneTest harness. Each test drives the freshly
 * built scene with Player command strings via Run, then checks the printed console text, component
 * state or PlayerPrefs. xUnit creates the class anew for each test, so every test starts with its
 * own scene and temporary data folder. The localisation test rebuilds the scene itself after
 * changing LANG and restores the variable in finally, so later tests see the original language.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OtherTests : SceneTest
{
    [Fact]
    public void Localisation_FollowsSystemLanguage()
    {
        // Before LANG changes, the scene built by the base constructor is in English: the code
        // lookup returns the upper-case string, while the menu label has its own title-case text.
        Assert.Equal("PLAY NOW", LanguageController.GetString("play_now"));
        Assert.Equal("Play", Get<Text>("Canvas/Menu/Play/Text").text);
        // LANG belongs to the whole process, so the old value is saved and put back in finally;
        // otherwise every later test would build its scene in Russian.
        var lang = Environment.GetEnvironmentVariable("LANG");
        try
        {
            Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
            // The scene is rebuilt after LANG is set, so the Russian strings are checked on a
            // scene built under the new value.
            game = Example.Scene.Build();
            Assert.Equal("ИГРАТЬ", LanguageController.GetString("play_now"));
            // An unknown code comes back unchanged, as the key itself.
            Assert.Equal("no_such_code", LanguageController.GetString("no_such_code"));
            Assert.Equal("Играть", Get<Text>("Canvas/Menu/Play/Text").text);
            // The popup's Yes label is translated as well as the menu.
            Assert.Equal("ДА", Get<Text>("Canvas/Popup/Yes/Text").text);
        }
        finally { Environment.SetEnvironmentVariable("LANG", lang); }
    }

    [Fact]
    public void Popup_CloseHidesAndDropsAdSubscriptionsOkClicks()
    {
        // Chords mode, the chord chooser and the lock button on a C7 cell lead to the popup; C7
        // starts locked, as ScreensTests checks for the unlock{n}c7 keys.
        Run("click Canvas/Menu/Chords", "click Canvas/Gitar/ShowChordChoose", "wait 1", "click Canvas/Gitar/Choose6/Panel1/C7/LockButton");
        Assert.True(Find("Canvas/Popup").activeSelf);
        Assert.Contains("play click", Run("click Canvas/Popup/Yes"));
        // A BooleanDisposable records whether Dispose was called, so adding it to
        // game.disposableAds shows whether Close disposes the list's entries.
        var ad = new BooleanDisposable();
        game.disposableAds.Add(ad);
        Run("click Canvas/Popup/Close");
        Assert.False(Find("Canvas/Popup").activeSelf);
        Assert.True(ad.IsDisposed);
    }

    [Fact]
    public void Preferences_SwitchesAreSavedAsOneOrZero()
    {
        // Setting the Value alone writes PlayerPrefs; the test makes no save call.
        Run("call - Preferences.soundEnabled.Value false", "call - Preferences.vibrationEnabled.Value false");
        // -1 as the default tells a missing key apart from a stored 0, so this proves false was
        // written as 0.
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("SoundEnabled", -1), PlayerPrefs.GetInt("VibrationEnabled", -1)));
        Run("call - Preferences.soundEnabled.Value true");
        Assert.Equal(1, PlayerPrefs.GetInt("SoundEnabled", -1));
    }

    [Fact]
    public void PlayerPrefsSerializer_SavesAndLoads()
    {
        // Save takes any object; the untyped Load returns object and needs a cast to read tempo.
        PlayerPrefsSerializer.Save("best", new Chord.Track { title = "Ode", tempo = 120 });
        Assert.Equal(120, ((Chord.Track)PlayerPrefsSerializer.Load("best")).tempo);
        Assert.Equal("Ode", ((Chord.Track)PlayerPrefsSerializer.Load<Chord.Track>("best")).title);
        // A missing key gives null from the untyped Load and default(T) from Load<T>, so Load<int>
        // gives 0.
        Assert.Null(PlayerPrefsSerializer.Load("missing"));
        Assert.Equal(0, PlayerPrefsSerializer.Load<int>("missing"));
    }

    [Fact]
    public void Share_SendsTextScreenshotAndAudioIntents()
    {
        // Share's Android calls appear as text in the printed output, so the test checks the
        // intent's type, text extra and start call there.
        var printed = Run("call Canvas Share.OnShareSimpleText \"Practise with me\"");
        Assert.Contains("setType(text/plain)", printed);
        Assert.Contains("android: android.content.Intent.putExtra(android.content.Intent.EXTRA_TEXT, Practise with me)", printed);
        Assert.Contains("currentActivity.startActivity(android.content.Intent)", printed);

        // The test waits before reading shot.png from persistentDataPath, which the base class
        // points at a fresh temporary folder.
        printed = Run("call Canvas Share.OnShareTextWithImage Chords shot", "wait 0.1");
        var png = Path.Combine(Application.persistentDataPath, "shot.png");
        // Only the first four bytes are compared, so this checks the saved file's header and not
        // its pixels.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(png)[..4]);
        // The stream extra wraps the saved file in a FileProvider URI under the given authority,
        // not in a raw file path.
        Assert.Contains("EXTRA_STREAM, androidx.core.content.FileProvider.getUriForFile(com.unity3d.player.UnityPlayer.currentActivity, com.example.guitar.fileprovider, java.io.File(" + png + "))", printed);
        Assert.Contains("android.content.Intent.addFlags(", printed);

        // none.wav is never created, so the audio share logs that the file does not exist and adds
        // no stream extra. It still sets the type and asks FileProvider for a URI.
        printed = Run("call Canvas Share.OnShareTextWithAudio Song " + Path.Combine(Application.persistentDataPath, "none.wav"));
        Assert.Contains("setType(audio/*)", printed);
        Assert.Contains("FileProvider.getUriForFile(", printed);
        Assert.Contains("File exist : False", printed);
        Assert.DoesNotContain("EXTRA_STREAM", printed);
    }

    [Fact]
    public void Constant_CallsHostAppAndKeepsItsUnpaidAnswers()
    {
        var constant = Get<Constant>("Canvas");
        // Each Constant method forwards to the method of the same name on the current activity,
        // passing its argument.
        var printed = Run("call Canvas Constant.getReward", "call Canvas Constant.pay 3", "call Canvas Constant.setScene 1");
        Assert.Contains("android: com.unity3d.player.UnityPlayer.currentActivity.getReward()", printed);
        Assert.Contains("currentActivity.pay(3)", printed);
        Assert.Contains("currentActivity.setScene(1)", printed);
        // After these calls the reward flag, status and order keep false, 0 and false.
        Assert.False(constant.bReward);
        Assert.Equal(0, constant.getStatus());
        Assert.False(constant.getOrder());
    }

    [Fact]
    public void AndroidExtras_ToastAlertsAndButtonCallbacks()
    {
        // showAlertDialog takes a message and button labels; the two alertView callbacks are
        // called directly, and each prints which button was clicked.
        var printed = Run("call Canvas AndroidExtras.showToast Hi", "call Canvas AndroidExtras.showAlertDialog Unlock? OK Cancel",
            "call - UnityAndroidExtras.alertViewButtonClicked", "call - UnityAndroidExtras.alertViewNegativeButtonClicked");
        // Carriage returns are stripped, so the exact comparison holds whatever line ending the
        // console writer uses.
        Assert.Equal("toast: Hi\nalert: Unlock? [OK] [Cancel]\npositive clicked\nnegative clicked\n", printed.Replace("\r", ""));
        // With a single label the dialog shows only the positive button.
        Assert.Equal("alert: Unlock? [OK]", Run("call Canvas AndroidExtras.showAlertDialog Unlock? OK").Trim());
    }

    [Fact]
    public void CustomShapeButton_TapsOnTransparentPixelsFallThrough()
    {
        // The two numbers after the path give the tap position. At -199 351 the tap falls through
        // Electric and choose stays 0; at -199 400 it selects Electric (1).
        Assert.Contains("falls through", Run("click Canvas/Menu/Electric -199 351"));
        Assert.Equal(0, game.choose);
        Run("click Canvas/Menu/Electric -199 400");
        Assert.Equal(1, game.choose);
        Assert.Contains("falls through", Run("click Canvas/Menu/Acoustic -345 355"));
        Run("click Canvas/Menu/Acoustic -300 400");
        Assert.Equal(0, game.choose);

        // Classic's mask texture is not readable, so the first tap logs an error and the
        // CustomShapeButton component is gone afterwards. The next tap is handled without the
        // shape check and selects Classic (3).
        var printed = Run("click Canvas/Menu/Classic 300 400");
        Assert.Contains("error: Mask texture not readable", printed);
        Assert.Null(Get<CustomShapeButton>("Canvas/Menu/Classic"));
        Run("click Canvas/Menu/Classic 300 400");
        Assert.Equal(3, game.choose);
    }

    [Fact]
    public void ButtonTextFade_DimsOnPressAndRestoresOnRelease()
    {
        var text = Get<Text>("Canvas/Menu/Play/Text");
        // Pressing starts a fade. After 0.05 s the alpha is between 0.6 and 0.9, and after 0.15 s
        // it is exactly 0.5. Releasing brings it back to 1 within 0.2 s.
        Run("down Canvas/Menu/Play", "wait 0.05");
        Assert.InRange(text.color.a, 0.6f, 0.9f);
        Run("wait 0.1");
        Assert.Equal(0.5f, text.color.a);
        Run("up Canvas/Menu/Play", "wait 0.2");
        Assert.Equal(1f, text.color.a);
    }

    [Fact]
    public void Budan_SetsLockRockAndDeletePrefsClearsAll()
    {
        // budan writes lockRock = 1; deletePrefs then clears every key, including the unlock flags
        // the scene set at start.
        Run("call Canvas Game.budan");
        Assert.Equal(1, PlayerPrefs.GetInt("lockRock"));
        Run("call Canvas Game.deletePrefs");
        Assert.False(PlayerPrefs.HasKey("lockRock"));
        Assert.False(PlayerPrefs.HasKey("unlock0c"));
    }
}
