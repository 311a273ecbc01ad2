/*
 * Wires the menu buttons to Game through UniRx, with AddTo tying every subscription to this
 * component. An instrument button sets game.choose to its index and greys the other instrument
 * buttons. A mode button stores its index in game.mode, hides the menu, shows back, and opens the
 * chords screen after its init (index 0) or else the play screen. Back hides both screens and
 * shows the menu. init reads Game.instance only once, so that must already be set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// The menu: an instrument button sets Game.choose, a mode button (0 chords, 1 play) opens its
/// screen, and back closes the open screen and shows the menu again.
/// </summary>
public class UI : MonoBehaviour
{
    public AudioSource clickSnd;
    public GameObject menuObj;
    public List<Button> instrumentButtons;
    public List<Button> modeButtons;
    public Button backButton;

    public void init()
    {
        Game game = Game.instance;
        for (int i = 0; i < instrumentButtons.Count; i++)
        {
            // Each closure keeps its own copy of the index.
            int ii = i;
            instrumentButtons[i].OnClickAsObservable().Subscribe(_ =>
            {
                clickSnd.Play();
                game.choose = ii;
                ShowChoose();
            }).AddTo(this);
        }
        for (int i = 0; i < modeButtons.Count; i++)
        {
            int ii = i;
            modeButtons[i].OnClickAsObservable().Subscribe(_ =>
            {
                clickSnd.Play();
                game.mode = ii;
                menuObj.SetActive(false);
                backButton.gameObject.SetActive(true);
                if (ii == 0)
                {
                    game.gitar.init();
                    game.gitar.gameObject.SetActive(true);
                }
                else
                    game.play.gameObject.SetActive(true);
            }).AddTo(this);
        }
        backButton.OnClickAsObservable().Subscribe(_ =>
        {
            clickSnd.Play();
            game.gitar.gameObject.SetActive(false);
            game.play.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);
            menuObj.SetActive(true);
        }).AddTo(this);
        ShowChoose();
    }

    void ShowChoose()
    {
        for (int i = 0; i < instrumentButtons.Count; i++)
            instrumentButtons[i].image.color = i == Game.instance.choose ? Color.white : Color.gray;
    }
}
