/*
 * Checks the scene's start-up state and navigation. On start the scene keeps the screen awake,
 * registers the game as Game.instance and seeds the unlock PlayerPrefs. Menu clicks set choose and
 * mode and swap screens, and Player reports bad commands without stopping.
 */
using UnityEngine;
using Xunit;

public class ScreensTests : SceneTest
{
    [Fact]
    public void Start_KeepsScreenAwakeAndUnlocksOnlyFreeChords()
    {
        // -1 is Unity's value for a screen that never sleeps.
        Assert.Equal(-1, Screen.sleepTimeout);
        Assert.Same(game, Game.instance);
        // For each n from 0 to 3 the c and gm chords start unlocked, and c7 does not.
        for (int n = 0; n < 4; n++)
        {
            Assert.Equal(1, PlayerPrefs.GetInt("unlock" + n + "c"));
            Assert.Equal(1, PlayerPrefs.GetInt("unlock" + n + "gm"));
            Assert.Equal(0, PlayerPrefs.GetInt("unlock" + n + "c7"));
        }
    }

    [Fact]
    public void Menu_PicksInstrumentAndModeAndBackReturns()
    {
        // Bass then Chords gives choose 2 and mode 0 and shows the guitar screen. Electric then
        // Play gives 1 and 1, and the unselected Bass button turns gray.
        Run("click Canvas/Menu/Bass", "click Canvas/Menu/Chords");
        Assert.Equal(2, game.choose);
        Assert.Equal(0, game.mode);
        Assert.True(game.gitar.gameObject.activeSelf);
        Assert.False(Find("Canvas/Menu").activeSelf);

        Run("click Canvas/Back", "click Canvas/Menu/Electric", "click Canvas/Menu/Play");
        Assert.False(game.gitar.gameObject.activeSelf);
        Assert.True(game.play.gameObject.activeSelf);
        Assert.Equal((1, 1), (game.choose, game.mode));
        Assert.Equal(Color.gray, Get<UnityEngine.UI.Image>("Canvas/Menu/Bass").color);

        Run("click Canvas/Back");
        Assert.True(Find("Canvas/Menu").activeSelf);
        Assert.False(game.play.gameObject.activeSelf);
    }

    [Fact]
    public void Player_ReportsUnknownCommandsAndPathsAndGoesOn()
    {
        // Each bad command prints an error and the run goes on, so the final click still opens
        // Play.
        var printed = Run("jump", "click Canvas/Nowhere", "call Canvas Nothing.at", "click Canvas/Menu/Play");
        Assert.Contains("error: unknown command 'jump'", printed);
        Assert.Contains("error: no object at Canvas/Nowhere", printed);
        Assert.Contains("error: no class Nothing", printed);
        Assert.True(game.play.gameObject.activeSelf);
    }
}
