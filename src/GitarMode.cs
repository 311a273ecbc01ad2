/*
 * Runs a guitar-play screen that works in a six-string or a four-string mode, chosen by
 * game.choose == 2, through UniRx streams set up once in Awake. Each enable picks the matching
 * chord-bar buttons and picker rows. It re-highlights each bar button's chord in its picker row
 * and swaps a locked chord for the first unlocked one. Clicks on the picker, the chord bar and the
 * panel toggle feed SetChord, which loads each string's clip from the chord's fret list. init must
 * run when the mode changes to set which strings are visible and where they sit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class GitarMode : MonoBehaviour
{

    public Game game;
    public List<Struna> strunList;
    [Header("Объекты")]
    public List<ThreeChord> threeChord;
    public List<ThreeChord> threeChord4;
    public List<Image> dotImageList;
    public GameObject chord6Obj;
    public GameObject chord4Obj;
    public Image bgImage;
    [Header("Ресурсы")]
    public List<Sprite> chordBtnSprite;
    public List<Sprite> closeBtnSprite;
    public List<Sprite> bgSpriteList;
    [Header("Debug")]
    public string chordCurrent;
    [Header("Настройки")]
    public List<LockGitar> gitarLockList;
    [Header("Ubdate")]
    public static GitarMode Instance;
    public Sprite SelectChord;
    public Sprite UnselectChord;
    public Button[] Chord6Buttons;
    public Button[] Chord4Buttons;
    public Sprite selectChordIcon;
    public Button ShowChordChoose;
    public GameObject Choose6;
    public GameObject Choose4;
    public Button[] Chords61Button;
    public Button[] Chords62Button;
    public Button[] Chords63Button;
    public Button[] Chords64Button;
    public Button[] Chords65Button;
    public Button[] Chords66Button;
    public Button[] Chords41Button;
    public Button[] Chords42Button;
    public Button[] Chords43Button;
    public Button[] Chords44Button;

    CompositeDisposable disposable;
    Button[] chordButtons;
    /// <summary>
    /// One picker row per bar button, in bar order; the Zip calls pair row k with bar button k.
    /// </summary>
    Button[][] list;

    private void Awake()
    {
        disposable = new CompositeDisposable();
        RxSubscribe();

    }
    private void RxSubscribe()
    {
        Instance = this;
        // StartWith makes this fire at once during Awake, not just on later enables. It is
        // subscribed before the streams below, so chordButtons and list are set before they are
        // read.
        this.OnEnableAsObservable().StartWith(Unit.Default).Subscribe(_ =>
            {
                chordButtons = game.choose == 2 ? Chord4Buttons : Chord6Buttons;
                list = game.choose == 2 ? new Button[][] { Chords41Button, Chords42Button, Chords43Button, Chords44Button } : new Button[][] { Chords61Button, Chords62Button, Chords63Button, Chords64Button, Chords65Button, Chords66Button };
            });
        // Zip pairs each picker row with its bar button, and picker buttons whose text matches the
        // bar text case-insensitively are split by unlock flag. If the flag is 1, the button is
        // simply highlighted. Otherwise its icon is cleared, and the first unlocked button in that
        // row is highlighted and its text copied onto the bar. Example: in mode 1 with the bar
        // showing "Am", the key read is "unlock1am".
        this.OnEnableAsObservable().StartWith(Unit.Default)
            .SelectMany(_ =>
            Observable.Zip(list.ToObservable(), chordButtons.ToObservable(), (c1, c2) => new { cs = c1, cb = c2 })
            .SelectMany(p =>
            p.cs.ToObservable().Where(bs => bs.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower() == p.cb.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower())
            .GroupBy(bs => PlayerPrefs.GetInt("unlock" + game.choose + bs.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower()) != 1, bs =>
            {
                return bs;
            })
            .SelectMany(gp => gp.Key == false ? gp : gp.Do(sb => sb.SelectIcon(false)).SelectMany(__ => p.cs.ToObservable().Where(b => PlayerPrefs.GetInt("unlock" + game.choose + b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower()) == 1).Take(1))
            .Do(defaultChord => p.cb.gameObject.Child("ChordText").GetComponent<Text>().text = defaultChord.gameObject.Child("ChordText").GetComponent<Text>().text))))
            .Subscribe(bs => bs.SelectIcon(true));
        // Picker clicks in six-string mode: the clicked button becomes the only highlighted one in
        // its row, only its bar button keeps the selected sprite, and the bar shows the name with
        // a capital first letter ("am" becomes "Am") while SetChord gets the lowercase name.
        Observable.Zip(new Button[][] { Chords61Button, Chords62Button, Chords63Button, Chords64Button, Chords65Button, Chords66Button }.ToObservable(), Chord6Buttons.ToObservable(), (c1, c2) => new { cs = c1, cb = c2 })
            .SelectMany(p =>
            p.cs.ToObservable()
            .SelectMany(b => b.OnClickAsObservable().Select(_ => b))
            .Do(btn =>
            {
                game.ui.clickSnd.Play();
                p.cs.ToList().ForEach(b => b.SelectIcon(false));
                chordButtons.ToList().ForEach(b => b.image.sprite = UnselectChord);
                btn.SelectIcon(true);
                p.cb.image.sprite = SelectChord;
            })
            .Select(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower())
            .Do(ch => p.cb.gameObject.Child("ChordText").GetComponent<Text>().text = char.ToUpper(ch[0]) + ch.Substring(1)))
            .Subscribe(ch => SetChord(ch));
        // Same as the six-string picker, but for the four rows. The bar reset goes through
        // chordButtons, so it covers whichever mode is current.
        Observable.Zip(new Button[][] { Chords41Button, Chords42Button, Chords43Button, Chords44Button }.ToObservable(), Chord4Buttons.ToObservable(), (c1, c2) => new { cs = c1, cb = c2 })
            .SelectMany(p =>
            p.cs.ToObservable()
            .SelectMany(b => b.OnClickAsObservable().Select(_ => b))
            .Do(btn =>
            {
                game.ui.clickSnd.Play();
                p.cs.ToList().ForEach(b => b.SelectIcon(false));
                chordButtons.ToList().ForEach(b => b.image.sprite = UnselectChord);
                btn.SelectIcon(true);
                p.cb.image.sprite = SelectChord;
            })
            .Select(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower())
            .Do(ch => p.cb.gameObject.Child("ChordText").GetComponent<Text>().text = char.ToUpper(ch[0]) + ch.Substring(1)))
            .Subscribe(ch => SetChord(ch));
        // Clears the selected sprite from every bar button of the current mode on each enable.
        this.OnEnableAsObservable().StartWith(Unit.Default)
            .SelectMany(_ => chordButtons.ToObservable())
            .Subscribe(b => b.image.sprite = UnselectChord);

        // Chord-bar clicks act as a toggle. If the clicked text equals chordCurrent, "none" is
        // sent and every button stays unselected. Otherwise the button is marked and its lowercase
        // name is sent. Example: chordCurrent "am" and a click on "Am" gives "none".
        Chord6Buttons.ToObservable()
            .SelectMany(b => b.OnClickAsObservable().Select(_ => b))
            .Do(a => game.ui.clickSnd.Play())
            .Do(a =>
            {
                Chord6Buttons.ToList().ForEach(b => b.image.sprite = UnselectChord);
            })
            .GroupBy(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower() == chordCurrent, b =>
            {
                return b;
            })
            .SelectMany(gp => gp.Key == false ? gp.Do(b => b.image.sprite = SelectChord).Select(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower())
             : gp.Select(_ => "none"))
            .Subscribe(ch => SetChord(ch));
        Chord4Buttons.ToObservable()
            .SelectMany(b => b.OnClickAsObservable().Select(_ => b))
            .Do(a => game.ui.clickSnd.Play())
            .Do(a =>
            {
                Chord4Buttons.ToList().ForEach(b => b.image.sprite = UnselectChord);
            })
            .GroupBy(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower() == chordCurrent, b =>
            {
                return b;
            })
            .SelectMany(gp => gp.Key == false ? gp.Do(b => b.image.sprite = SelectChord).Select(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower())
             : gp.Select(_ => "none"))
            .Subscribe(ch => SetChord(ch));
        // Swaps between the chord bar and the picker panel. It also runs on disable when the bar
        // is hidden, so the screen returns to the bar view. The button jumps instantly and is not
        // interactable until the sequence ends, which blocks a second toggle mid-slide. Sequences
        // are built paused and started in Subscribe.
        ShowChordChoose.OnClickAsObservable().Do(a => game.ui.clickSnd.Play()).Merge(this.OnDisableAsObservable().Where(_ => !(game.choose == 2 ? chord4Obj : chord6Obj).activeSelf))
            .Select(_ => game.choose == 2 ? new { chord = chord4Obj, choose = Choose4 } : new { chord = chord6Obj, choose = Choose6 })
            .Select(p => !p.chord.activeSelf ?
            DOTween.Sequence().Pause()
            .Append(p.choose.GetComponent<RectTransform>().DOAnchorPosX(366, 0.30f).OnComplete(() => p.choose.SetActive(false)))
            .Join(ShowChordChoose.GetComponent<RectTransform>().DOLocalMoveX(440, 0.00f).OnPlay(() => ShowChordChoose.interactable = false))
            .Append(p.chord.GetComponent<RectTransform>().DOAnchorPosX(0, 0.30f).OnPlay(() => p.chord.SetActive(true)))
            .OnComplete(() => ShowChordChoose.interactable = true) : DOTween.Sequence().Pause()
            .Append(p.chord.GetComponent<RectTransform>().DOAnchorPosX(120, 0.30f).OnComplete(() => p.chord.SetActive(false)))
            .Join(ShowChordChoose.GetComponent<RectTransform>().DOLocalMoveX(204, 0.00f).OnPlay(() => ShowChordChoose.interactable = false))
            .Append(p.choose.GetComponent<RectTransform>().DOAnchorPosX(0, 0.30f).OnPlay(() => p.choose.SetActive(true)))
            .OnComplete(() => ShowChordChoose.interactable = true))
            .Subscribe(seq => seq.Play());
        for (int i = 0; i < strunList.Count; i++)
        {
            // Copies the loop index so each closure plays its own string rather than the final
            // value of i.
            int ii = i;
            strunList[i].GetComponent<Image>().OnPointerDownAsObservable().Subscribe(a =>
            {
                strunList[ii].play();
            }).AddTo(this);
        }
    }
    /// <summary>
    /// Stops every AudioSource in the scene except the click sound, so the click that closed the
    /// screen can finish.
    /// </summary>
    private void OnDisable()
    {
        var sounds = FindObjectsOfType<AudioSource>();
        for (int i = 0; i < sounds.Length; i++)
        {
            if (sounds[i] != game.ui.clickSnd)
            {
                sounds[i].Stop();
            }
        }
    }
    /// <summary>
    /// Serializable so the nested lock flags can be edited in the Inspector through gitarLockList:
    /// one LockChord per chord, one bool list per chord.
    /// </summary>
    [Serializable]
    public class LockGitar
    {
        public List<LockChord> chordList;
    }
    [Serializable]
    public class LockChord
    {
        public List<bool> isLock;
    }
    /// <summary>
    /// Resets the current chord, then shows strings 0 and 1 only in six-string mode. It moves each
    /// string to pos6and4V3[1] in four-string mode, or to pos6and4V3[0] otherwise.
    /// </summary>
    public void init()
    {
        SetChord("none");
        strunList[0].gameObject.SetActive(game.choose != 2);
        strunList[1].gameObject.SetActive(game.choose != 2);
        chord4Obj.SetActive(game.choose == 2);
        chord6Obj.SetActive(game.choose != 2);
        foreach (var item in strunList)
        {
            item.transform.localPosition = item.pos6and4V3[game.choose == 2 ? 1 : 0];
        }

    }
    /// <summary>
    /// Stores the name before the lookup, so chordCurrent changes even when no chord matches and
    /// the string sources are left as they were.
    /// </summary>
    public void SetChord(string name)
    {
        chordCurrent = name;
        // Any choose other than 2 is treated as six-string mode.
        if (game.choose != 2)
        {
            var stat = game.chords.dict6.FirstOrDefault(x => x.name == name);
            if (stat == null)
            {
                print("NOT FIND NAME");
                return;
            }
            // A fret of -1 gives the string a null source; any other fret picks column frets[i] of
            // the clip table.
            for (int i = 0; i < stat.frets.Count; i++)
            {
                // Entry i feeds strunList[5 - i] from sound row 6 - i. So frets[0] sets
                // strunList[5] from row 6, and frets[5] sets strunList[0] from row 1.
                strunList[5 - i].source = (stat.frets[i] != -1 ? game.soundList[game.choose].sound[6 - i, stat.frets[i]] : null);
            }
        }
        else
        {
            var stat = game.chords.dict4.FirstOrDefault(x => x.name == name);
            if (stat == null)
            {
                print("NOT FIND NAME");
                return;
            }
            for (int i = 0; i < stat.frets.Count; i++)
            {
                // Only strunList[2..5] are used. These are the strings left visible by init in
                // four-string mode. Entry i reads sound row 4 - i, so frets[0] sets strunList[5]
                // from row 4.
                strunList[5 - i].source = (stat.frets[i] != -1 ? game.soundList[game.choose].sound[4 - i, stat.frets[i]] : null);
            }
        }
    }

}
