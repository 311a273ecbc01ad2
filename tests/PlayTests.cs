/*
 * Exercises the Play screen. Opening it from the menu builds a melody list and a strip of takt_N
 * columns, with one Slot per string, from the first melody, and it colours the string to play next
 * with struneColor. Tests tap strings, the AutoPlay and Restart buttons and the melody list, then
 * read game.play's fields and the strip's children.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : SceneTest
{
    /// <summary>
    /// String objects are numbered from 1 in their names, so StringColour(1) reads String1's Image
    /// colour.
    /// </summary>
    static Color StringColour(int n) => Get<Image>("Canvas/Play/Strings/String" + n).color;

    [Fact]
    public void Opening_ListsMelodiesLoadsFirstAndKeepsHighlight()
    {
        Run("click Canvas/Menu/Play", "wait 1");
        Assert.Equal(2, Find("Canvas/Play/Melodies/List").transform.childCount);
        Assert.Equal("selected", Get<Image>("Canvas/Play/Melodies/List/melody_0/Icon").sprite.name);
        Assert.Equal("Ode", game.play.currentMelody);
        // The first melody gives 15 strip columns. In column 4 only string 1 has a note, at fret
        // 1, so Slot2 is hidden.
        Assert.Equal(15, Find("Canvas/Play/Strip").transform.childCount);
        Assert.Equal("1", Get<Text>("Canvas/Play/Strip/takt_4/Slot1/Text").text);
        Assert.False(Find("Canvas/Play/Strip/takt_4/Slot2").activeSelf);
        Assert.Equal(game.play.struneColor, StringColour(1));
        Assert.Equal(Color.white, StringColour(2));

        // Switching to Bass reloads a four-string track: String5 and Slot5 are hidden, and the
        // first column's note is on string 4 at fret 0.
        Run("click Canvas/Back", "click Canvas/Menu/Bass", "click Canvas/Menu/Play", "wait 1");
        Assert.Equal(4, game.play.track.Length);
        Assert.False(Find("Canvas/Play/Strings/String5").activeSelf);
        Assert.False(Find("Canvas/Play/Strip/takt_0/Slot5").activeSelf);
        Assert.Equal("0", Get<Text>("Canvas/Play/Strip/takt_0/Slot4/Text").text);
        Assert.Equal(game.play.struneColor, StringColour(4));
    }

    [Fact]
    public void ManualPlay_HighlightedStringAdvancesOthersSoundAlone()
    {
        Run("click Canvas/Menu/Play");
        var strip = Find("Canvas/Play/Strip").transform.localPosition.x;
        // Tapping the highlighted string plays it at fret 0. num ends at 3 and the strip moves
        // right, without starting auto play.
        var printed = Run("down Canvas/Play/Strings/String1", "wait 0.3");
        Assert.Contains("play acoustic_s1_f0", printed);
        Assert.Equal(3, game.play.num);
        Assert.False(game.play.isPlay);
        Assert.True(Find("Canvas/Play/Strip").transform.localPosition.x > strip);

        // A string that is not highlighted only sounds: the output is just its note, and num stays
        // 3.
        printed = Run("down Canvas/Play/Strings/String3");
        Assert.Equal("play acoustic_s3_f0", printed.Trim());
        Assert.Equal(3, game.play.num);
    }

    [Fact]
    public void AutoPlay_TogglesIconAndPlaysAtTempo()
    {
        Run("click Canvas/Menu/Play", "click Canvas/Play/AutoPlay");
        Assert.Equal("pause", Get<Image>("Canvas/Play/AutoPlay").sprite.name);
        var printed = Run("wait 0.5");
        // At the first melody's tempo, 0.5 s of auto play gives four notes; after the second click
        // no notes play at all.
        Assert.Equal(4, Regex.Matches(printed, "play acoustic").Count);
        Run("click Canvas/Play/AutoPlay");
        Assert.Equal("play", Get<Image>("Canvas/Play/AutoPlay").sprite.name);
        Assert.Empty(Regex.Matches(Run("wait 0.5"), "play acoustic"));
    }

    [Fact]
    public void Restart_GoesBackToColumnZero()
    {
        // After 0.9 s of auto play and a pause, the highlight has moved from string 1 to string 2.
        // Restart then puts num back to at most 1 and the highlight on string 1, where a tap plays
        // fret 0 again.
        Run("click Canvas/Menu/Play", "click Canvas/Play/AutoPlay", "wait 0.9", "click Canvas/Play/AutoPlay");
        Assert.Equal((Color.white, game.play.struneColor), (StringColour(1), StringColour(2)));
        Run("click Canvas/Play/Restart");
        Assert.True(game.play.num <= 1);
        Assert.Equal(game.play.struneColor, StringColour(1));
        Assert.Equal(Color.white, StringColour(2));
        Assert.Equal("play acoustic_s1_f0", Run("down Canvas/Play/Strings/String1").Trim());
    }

    [Fact]
    public void MelodyList_PickOkLoadsCloseHides()
    {
        // Close hides the list without loading anything. Picking melody_1 swaps the selected and
        // idle icons, and Ok loads it, giving Smoke with 7 columns.
        Run("click Canvas/Menu/Play", "click Canvas/Play/Melodies/Close");
        Assert.False(game.play.melodyObj.activeSelf);
        Run("click Canvas/Play/PlayList", "click Canvas/Play/Melodies/List/melody_1");
        Assert.Equal("selected", Get<Image>("Canvas/Play/Melodies/List/melody_1/Icon").sprite.name);
        Assert.Equal("idle", Get<Image>("Canvas/Play/Melodies/List/melody_0/Icon").sprite.name);
        Run("click Canvas/Play/Melodies/Ok");
        Assert.False(game.play.melodyObj.activeSelf);
        Assert.Equal("Smoke", game.play.trackInfo.title);
        Assert.Equal(7, Find("Canvas/Play/Strip").transform.childCount);
    }
}
