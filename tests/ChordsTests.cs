/*
 * Drives the chords screen through command strings passed to Run: click, down and wait, each
 * followed by a path in the scene or a number of seconds. It then checks the layout, sprites,
 * chord labels and string clips that result, first on the default instrument and then after the
 * Bass menu entry. State is read through Find and Get by hierarchy path, through game, and through
 * the printed text that Run returns.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChordsTests : SceneTest
{
    /// <summary>
    /// Reads the label on the ChordText child of the given chord object.
    /// </summary>
    static string ChordText(string path) => Get<Text>(path + "/ChordText").text;
    /// <summary>
    /// Gives null when the Struna has no source, which the Assert.Null checks below use for String6
    /// after Cm or Dm is picked.
    /// </summary>
    static string Clip(string path) => Get<Struna>(path).source?.clip.name;

    [Fact]
    public void Opening_LaysOutStringsAndShowsUnlockedChordsSelected()
    {
        Run("click Canvas/Menu/Chords");
        Assert.Equal(new Vector3(0, -250, 0), Find("Canvas/Gitar/Strings/String6").transform.localPosition);
        Assert.Equal("A", ChordText("Canvas/Gitar/Chord6/Chord6"));
        Assert.Equal("select", Get<Image>("Canvas/Gitar/Choose6/Panel6/A").sprite.name);
        Assert.Equal("unselect", Get<Image>("Canvas/Gitar/Choose6/Panel6/A7").sprite.name);
        Assert.Equal("select", Get<Image>("Canvas/Gitar/Choose6/Panel1/C").sprite.name);

        // Several commands in one Run call go through in order. This repeats the opening on the
        // bass: String1 and Chord6 are hidden and Chord4 shows.
        Run("click Canvas/Back", "click Canvas/Menu/Bass", "click Canvas/Menu/Chords");
        Assert.False(Find("Canvas/Gitar/Strings/String1").activeSelf);
        Assert.True(Find("Canvas/Gitar/Chord4").activeSelf);
        Assert.False(Find("Canvas/Gitar/Chord6").activeSelf);
        Assert.Equal(new Vector3(0, 150, 0), Find("Canvas/Gitar/Strings/String3").transform.localPosition);
        Assert.Equal("select", Get<Image>("Canvas/Gitar/Choose4/Panel1/E").sprite.name);
    }

    [Fact]
    public void PickingChord_ShowsItAndGivesStringsItsFingering()
    {
        // The wait of a second comes before the chooser is tapped, since the toggle test shows its
        // slide ends by 0.7 seconds and ShowChordChoose takes no taps until then.
        Run("click Canvas/Menu/Chords", "click Canvas/Gitar/ShowChordChoose", "wait 1", "click Canvas/Gitar/Choose6/Panel1/Cm");
        Assert.Equal("Cm", ChordText("Canvas/Gitar/Chord6/Chord1"));
        Assert.Equal("select", Get<Image>("Canvas/Gitar/Chord6/Chord1").sprite.name);
        Assert.Equal("unselect", Get<Image>("Canvas/Gitar/Choose6/Panel1/C").sprite.name);
        Assert.Equal("select", Get<Image>("Canvas/Gitar/Choose6/Panel1/Cm").sprite.name);
        // Clip names join instrument, string and fret: Cm puts string 1 on acoustic_s1_f3 and
        // string 4 on acoustic_s4_f5.
        Assert.Equal("acoustic_s1_f3", Clip("Canvas/Gitar/Strings/String1"));
        Assert.Equal("acoustic_s4_f5", Clip("Canvas/Gitar/Strings/String4"));
        Assert.Null(Clip("Canvas/Gitar/Strings/String6"));

        // Back also needs a second before the bass screen is entered, and the chooser needs one
        // again before Dm is tapped.
        Run("click Canvas/Back", "wait 1", "click Canvas/Menu/Bass", "click Canvas/Menu/Chords", "click Canvas/Gitar/ShowChordChoose", "wait 1",
            "click Canvas/Gitar/Choose4/Panel3/Dm");
        Assert.Equal("Dm", ChordText("Canvas/Gitar/Chord4/Chord3"));
        Assert.Equal("bass_s1_f2", Clip("Canvas/Gitar/Strings/String3"));
        Assert.Equal("bass_s3_f5", Clip("Canvas/Gitar/Strings/String5"));
        Assert.Null(Clip("Canvas/Gitar/Strings/String6"));
    }

    [Fact]
    public void TopChordButton_SelectsItsChordAndDeselectsOnSecondTap()
    {
        Run("click Canvas/Menu/Chords", "click Canvas/Gitar/Chord6/Chord5");
        // The top button's chord is stored as "g", and a second tap on the same button sets it
        // back to "none".
        Assert.Equal("g", game.gitar.chordCurrent);
        Assert.Equal("select", Get<Image>("Canvas/Gitar/Chord6/Chord5").sprite.name);
        Assert.Equal("acoustic_s6_f3", Clip("Canvas/Gitar/Strings/String6"));

        Run("click Canvas/Gitar/Chord6/Chord5");
        Assert.Equal("none", game.gitar.chordCurrent);
        Assert.Equal("unselect", Get<Image>("Canvas/Gitar/Chord6/Chord5").sprite.name);
    }

    [Fact]
    public void ChooserToggle_SlidesBlocksTapsAndSlidesBackOnLeaving()
    {
        // The second tap lands while the chooser is still sliding, so it is refused with a printed
        // message instead of toggling back.
        var printed = Run("click Canvas/Menu/Chords", "click Canvas/Gitar/ShowChordChoose", "click Canvas/Gitar/ShowChordChoose");
        Assert.Contains("ShowChordChoose does not take taps now", printed);
        Run("wait 0.7");
        Assert.True(Find("Canvas/Gitar/Choose6").activeSelf);
        // After 0.7 seconds the slide has ended with the chooser at x 0, Chord6 hidden and the
        // toggle taking taps again.
        Assert.Equal(0, Find("Canvas/Gitar/Choose6").transform.localPosition.x);
        Assert.False(Find("Canvas/Gitar/Chord6").activeSelf);
        Assert.True(Get<Button>("Canvas/Gitar/ShowChordChoose").interactable);

        // Leaving slides the chooser out and brings Chord6 back to x 0.
        Run("click Canvas/Back", "wait 0.7");
        Assert.False(Find("Canvas/Gitar/Choose6").activeSelf);
        Assert.True(Find("Canvas/Gitar/Chord6").activeSelf);
        Assert.Equal(0, Find("Canvas/Gitar/Chord6").transform.localPosition.x);
    }

    [Fact]
    public void TouchingString_SoundsItsClipAndLeavingStopsAllButClick()
    {
        // String2 plays its fret-1 clip from Chord6/Chord1, while touching String6 prints no
        // acoustic_s6 clip at all.
        var printed = Run("click Canvas/Menu/Chords", "click Canvas/Gitar/Chord6/Chord1", "down Canvas/Gitar/Strings/String2", "down Canvas/Gitar/Strings/String6");
        Assert.Contains("play acoustic_s2_f1", printed);
        Assert.DoesNotContain("acoustic_s6", printed);

        printed = Run("click Canvas/Back");
        // Back stops the string's clip, but clickSnd, played for the Back tap itself, keeps
        // playing.
        Assert.Contains("stop acoustic_s2_f1", printed);
        Assert.True(game.ui.clickSnd.isPlaying);
    }
}
