/*
 * Runs a tablature play-along screen. A melody's tab string is parsed into one fret list per
 * string, a column object is built for each column that has notes, and the column strip scrolls as
 * a timer advances. SetTrack must run before GenTrack, ChangeTakt, ShowSelectedStrun and
 * PlaySound, because all of them index track. Update steps num one column every 60/pace seconds;
 * in auto-play it sounds each column itself, otherwise it halts on every column with notes until
 * ClickStruna gets a tap on a highlighted string. The melody list sets currentMelody, and
 * btnOkTrack or btnShowPlayList load it into trackInfo and restart through btnRestart.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using CI.QuickSave;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MaterialUI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayMode : MonoBehaviour
{
    public Game game;
    [Header("Объекты и Листы")]
    public List<int>[] track;
    public List<Struna> strunList;
    public GameObject taktPrefab, takt4Prefab;
    public Transform pathTakt;
    /// <summary>
    /// Column objects exist only for columns that have notes, and each is tagged with its column
    /// index in Takt.number.
    /// </summary>
    public List<Takt> taktList;
    public Sprite dotPlaySprite, dotDefaultSprite;

    public GameObject melodyObj, melodyPrefab;
    public Transform melodyListTrans;
    public List<MelodyItem> melodyItemList;
    public List<Sprite> lockSelectedSpriteList;
    public Sprite IdleIcon;
    public List<Sprite> playPauseSpriteList;
    public Button playPauseBtn;

    [Header("Параметры")]    
    public float timer;
    /// <summary>
    /// The next column Update will step to; after a manual stop, column num-1 is the one waiting
    /// for a tap.
    /// </summary>
    public int num;
    /// <summary>
    /// Gates Update's timer; it is cleared when manual play reaches a column with notes.
    /// </summary>
    public bool isPlay;
    public BoolReactiveProperty isAutoPlay;
    public Chord.Track trackInfo;
    /// <summary>
    /// Title of the melody selected in the list; it is matched against Chord.Track.title when a
    /// track is loaded.
    /// </summary>
    public string currentMelody;

    [Header("Настройки")]    
    float otstupX = 330;
    float width = 75;
    /// <summary>
    /// Columns per minute, set to tempo × 8 in SetTrack; a tempo of 15 gives 120, which is one
    /// column every 0.5 s.
    /// </summary>
    public float pace;    
    public Color struneColor;
    /// <summary>
    /// Melody names for each instrument, indexed by game.choose.
    /// </summary>
    public List<TrackGitar> trackGitar;
    [System.Serializable]
    public class TrackGitar
    {
        public List<string> nameTrack;
        public List<bool> isOpen;
    }

    private CompositeDisposable disposable;
    /// <summary>
    /// Unity runs OnEnable before Start, so on first activation OnEnable's list may already have
    /// loaded a track. Start then rebuilds from trackInfo and hooks the string input, which happens
    /// once per component.
    /// </summary>
    void Start()
    {
        SetTrack();        
        GenTrack();        
        ShowSelectedStrun(0);        
        RxSubscribe();
    }

    void OnEnable()
    {
        // A fresh container each time the mode is shown, holding the melody-row click handlers
        // created in btnShowPlayList.
        disposable = new CompositeDisposable();       

        isAutoPlay.Value = false;

        // Old columns are dropped here; btnShowPlayList below rebuilds them when it loads the
        // first melody.
        for (int i = 0; i < taktList.Count; i++)
        {
            Destroy(taktList[i].gameObject);
        }
        taktList.Clear();

        // A game.choose of 2 means the four-string layout: strings 4 and 5 are hidden, and each
        // string takes the second entry of its position pair and sprite pair.
        strunList[4].gameObject.SetActive(game.choose != 2);
        strunList[5].gameObject.SetActive(game.choose != 2);

        foreach (Struna struna in strunList)
        {
            struna.transform.localPosition = struna.pos6and4V3[game.choose == 2 ? 1 : 0];
        }        

        // Passing true selects the first list entry and, if some track has that title, loads and
        // restarts it, so every showing of this mode starts on the first melody.
        btnShowPlayList(true);

        // Reapplies the 4/6-string sprite six times over 0.6 s; each string keeps the colour that
        // marks whether it is to be plucked.
        Observable.Interval(System.TimeSpan.FromSeconds(0.1f)).Take(6).Subscribe(_ =>
        {
            foreach (var item in strunList)
            {
                item.image.color = item.isBePlay ? struneColor : Color.white;
                item.image.sprite = item.struna6and4Sprite[game.choose == 2 ? 1 : 0];
            }            
        });
    }

    void OnDisable()
    {
        // Stops every AudioSource in the scene except the shared click sound.
        AudioSource[] sources = FindObjectsOfType<AudioSource>();

        foreach (AudioSource audioS in sources)
        {
            if (audioS != game.ui.clickSnd)
            {
                audioS.Stop();
            }
        }
    }

    void RxSubscribe()
    {
        for (int i = 0; i < strunList.Count; i++)
        {
            // A copy of i for the closure; lambdas in a for loop share the loop variable and would
            // all see its final value.
            int ii = i;
            strunList[i].GetComponent<Image>().OnPointerDownAsObservable().Subscribe(a =>
            {
                ClickStruna(ii);
            }).AddTo(this);
        }

        // Play/pause sprite index 1 is shown while auto-play is on.
        isAutoPlay.Subscribe(b =>
        {
            playPauseBtn.image.sprite = playPauseSpriteList[b ? 1 : 0];            
        }).AddTo(this);
    }

    /// <summary>
    /// Handles a press on string n. A highlighted string plays the next column with notes,
    /// searching from num-1 up to 10 columns ahead. Example: with num at 4, columns 3 and 4 empty
    /// and column 5 holding notes, number becomes 2 and num becomes 6; column 5 is then loaded and
    /// played, and highlighting moves on from 6. A string that is not highlighted just sounds on
    /// its own.
    /// </summary>
    void ClickStruna(int n)
    {
        if (taktList.Count != 0)
        {
            // Stays 0 when none of the 10 columns has notes, so num does not move.
            int number = 0;

            for (int i = 0; i < 10; i++)
            {
                if (checkTakt(num + i - 1))
                {
                    number = i;
                    break;
                }
            }                     

            if (strunList[n].isBePlay)
            {
                num += number;
                ChangeTakt(num - 1);
                ShowSelectedStrun(num);
                PlaySound(num - 1);

                // Restarts Update's timer after a manual stop.
                isPlay = true;                
            }
            else
                strunList[n].play();

        }        
    }

    #region "Генерация дорожек"
    /// <summary>
    /// Parses trackInfo.tabs. A digit appends that fret, one character each, so frets run 0–9; '-'
    /// appends -1, '$' moves to the next string, '#' ends parsing, and any other character is
    /// skipped. After the last string's '$', j wraps back to 0, so tabs may come in several blocks.
    /// Example with four strings: "1-$-2$--$3-$" gives [1,-1], [-1,2], [-1,-1] and [3,-1].
    /// </summary>
    public void SetTrack()
    {
        track = new List<int>[game.choose == 2 ? 4 : 6];
        for (int i = 0; i < track.Length; i++)
        {
            track[i] = new List<int>();
        }

        pace = (trackInfo.tempo * 8);

        string str = trackInfo.tabs;

        int j = 0;

        for (int i = 0; i < str.Length; i++)
        {
            char c = str[i];

            int param = 0;



            if (int.TryParse(c.ToString(), out param))
            {
                track[j].Add(param);
            }
            else
            {
                if (c == '-')
                    track[j].Add(-1);
                if (c == '$')
                    j++;
                if (c == '#')
                    break;
            }

            if (j == track.Length)
                j = 0;
        }

        // When a '#' terminator is present, four empty columns are appended to every string, so
        // Update runs four more steps past the last written column.
        if (str.IndexOf('#') < 0)
            return;

        for (var k = 0; k < 4; k++)
        {
            for (var l = 0; l < track.Length; l++)
            {
                track[l].Add(-1);
            }                     
        }
    }

    /// <summary>
    /// Rebuilds the column objects from track. Each column with notes is placed at -n × columnWidth
    /// under pathTakt, so an empty column leaves a gap instead of being packed. In each column,
    /// cells for strings with no note are hidden and the other cells show the fret digit.
    /// </summary>
    public void GenTrack()
    {

        float columnWidth = taktPrefab.GetComponent<RectTransform>().sizeDelta.x;

        for (int l = 0; l < taktList.Count; l++)
        {
            Destroy(taktList[l].gameObject);
        }
        taktList.Clear();

        for (int n = 0; n < track[0].Count; n++) //Делим по колонкам 
        {
            if (checkTakt(n))
            {
                GameObject g = Instantiate(game.choose == 2 ? takt4Prefab : taktPrefab);
                g.transform.SetParent(pathTakt);
                g.transform.localScale = Vector3.one;
                g.name = "takt_" + n;
                g.transform.localPosition = Vector3.left * n * columnWidth;

                Takt takt = g.GetComponent<Takt>();
                takt.number = n;
                taktList.Add(takt);
                for (int k = 0; k < track.Length; k++)
                {
                    if (track[k][n] == -1)
                    {
                        takt.textList[k].transform.parent.gameObject.SetActive(false);
                        // In the four-string layout, cells 4 and 5 are also hidden here, which
                        // happens whenever one of the four strings is empty in this column.
                        if (game.choose == 2)
                        {
                            takt.textList[4].transform.parent.gameObject.SetActive(false);
                            takt.textList[5].transform.parent.gameObject.SetActive(false);
                        }
                    }
                    else
                        takt.textList[k].text = track[k][n].ToString();
                }                
            }
        }
    }

    /// <summary>
    /// True when n lies inside the track and at least one string has a note there; an out-of-range
    /// n gives false, so callers may probe past either end.
    /// </summary>
    bool checkTakt(int n)
    {
        if (n < track[0].Count && n >= 0)
        {
            for (int k = 0; k < track.Length; k++)
            {
                if (track[k][n] != -1)
                {
                    return true;
                }
            }            

            return false;
        }
        else
            return false;
    }
    #endregion "Генерация дорожек"

    #region "Воспроизведение"

    /// <summary>
    /// Points each string's source at the clip for column n: row k+1 of the current instrument's
    /// sound table, at the fret's index. For a string with no note, a source that is still playing
    /// is kept, while an unset or idle one is set to index 0.
    /// </summary>
    void ChangeTakt(int n)
    {
        if (n >= 0)
        {
            for (int k = 0; k < track.Length; k++)
            {
                if (track[k][n] != -1)
                {
                    strunList[k].source = game.soundList[game.choose].sound[k + 1, track[k][n]];
                }
                else if (strunList[k].source == null || !strunList[k].source.isPlaying)
                {
                    strunList[k].source = game.soundList[game.choose].sound[k + 1, 0];
                }
            }
        }
    }

    /// <summary>
    /// Highlights the strings to pluck next. It scans columns n to n+9 for the first one with
    /// notes, colours that column's strings, sets isBePlay, and swaps the column's dots to the play
    /// sprite at 65×65. Each empty column passed on the way resets all strings to white, so with no
    /// notes in range nothing stays highlighted. Example: with n at 3, columns 3 and 4 empty and
    /// column 5 holding notes on strings 0 and 2, only those two strings light up.
    /// </summary>
    void ShowSelectedStrun(int n)
    {
        if (n >= 0)
        {
            for (var i = 0; i < 10; i++)
            {
                if (checkTakt(n + i))
                {
                    // Counts strings from game.choose rather than track.Length; both come out as 4
                    // or 6 by the same test.
                    for (int k = 0; k < (game.choose == 2 ? 4 : 6); k++)
                    {
                        if (track[k][n + i] >= 0)
                        {
                            strunList[k].image.color = struneColor;
                            strunList[k].isBePlay = true;

                            if (taktList.Any(x => x.number == n + i))
                                foreach (var img in taktList.FirstOrDefault(x => x.number == n + i).imageList)
                                {
                                    img.sprite = dotPlaySprite;
                                    img.GetComponent<RectTransform>().sizeDelta = new Vector2(65, 65);
                                }
                                    
                        }
                        else
                        {
                            strunList[k].image.color = Color.white;
                            strunList[k].isBePlay = false;
                        }
                    }

                    return;
                }

                foreach (var item in strunList)
                {
                    item.image.color = Color.white;
                    item.isBePlay = false;
                }
            }
        }        
    }

    /// <summary>
    /// Sounds every string that has a note in column n, using the sources ChangeTakt set last.
    /// </summary>
    void PlaySound(int n)
    {
        if (n >= 0)
        {
            for (int k = 0; k < track.Length; k++)
            {
                if (track[k][n] != -1)
                    strunList[k].play();
            }
        }
    }
    #endregion "Воспроизведение"

    #region "Обработка кнопок"
    /// <summary>
    /// Toggles auto-play. Turning it on replays column num-1, the column a manual stop waits on,
    /// and restarts the timer. Turning it off leaves isPlay as it is, so Update halts at the next
    /// column with notes.
    /// </summary>
    public void btnAutoPlay()
    {
        if (currentMelody != null)
        {
            isAutoPlay.Value = !isAutoPlay.Value;


            if (isAutoPlay.Value)
            {
                if (num > 0)
                    PlaySound(num - 1);

                isPlay = true;
            }
        }
    }

    /// <summary>
    /// A _snd of false plays the click sound; calls made from the other handlers pass true. The
    /// method resets num, reparses and rebuilds the columns, loads and highlights column 0, and
    /// repositions the strip. timer is not cleared, so any leftover fraction still shifts the
    /// strip; with timer at 0 the strip sits at 330 + 75 = 405.
    /// </summary>
    public void btnRestart(bool _snd)
    {
        if (currentMelody != null)
        {
            if (!_snd)
                game.ui.clickSnd.Play();

            isAutoPlay.Value = false;
            num = 0;
            SetTrack();
            GenTrack();
            ChangeTakt(0);
            ShowSelectedStrun(0);
            pathTakt.localPosition = new Vector3(otstupX + (num * width) + (timer / (60 / pace)) * width + width, 0, 0);
        }
    }

    /// <summary>
    /// Rebuilds the melody list for the current instrument; clearing disposable drops click
    /// handlers from the previous list before their rows are destroyed.
    /// </summary>
    public void btnShowPlayList(bool _snd)
    {
        if (!_snd)
            game.ui.clickSnd.Play();

        disposable.Clear();

        melodyObj.SetActive(true);
        isAutoPlay.Value = false;

        for (int i = 0; i < melodyItemList.Count; i++)
        {
            Destroy(melodyItemList[i].gameObject);
        }
        melodyItemList.Clear();

        MelodyItem itemOne = null;

        for (int i = 0; i < trackGitar[game.choose].nameTrack.Count; i++)
        {
            GameObject g = Instantiate(melodyPrefab);
            g.transform.SetParent(melodyListTrans);
            g.transform.localScale = Vector3.one;
            g.name = "melody_" + i;

            MelodyItem melody = g.GetComponent<MelodyItem>();
            melody.nameText.text = trackGitar[game.choose].nameTrack[i];

            // nameText keeps the real title, hidden, and is what selection compares against;
            // nameText2 shows a numbered label, so row 0 gets the fixed prefix followed by 1.
            melody.nameText2.text = "乐谱"+ (i + 1);

            melody.nameText.gameObject.SetActive(false);
            print("隐藏激励 1");

            // If no melody has been chosen yet, the first title becomes the current one.
            if (i == 0 && currentMelody == null)
                currentMelody = melody.nameText.text;            

            if (i == 0)
                itemOne = melody;

            if(i == trackGitar[game.choose].nameTrack.Count - 1)
            {
                // The last row's "Divider" child is switched off.
                g.Child("Divider").SetActive(false);                
            }

            // A click only selects and highlights the row; the track itself is loaded by
            // btnOkTrack.
            melody.button.OnClickAsObservable().Subscribe(a =>
            {
                print("隐藏激励 2");
                currentMelody = melody.nameText.text;

                clickTrack(melody);
                print("33");
                game.ui.clickSnd.Play();
            }).AddTo(disposable);

            melodyItemList.Add(melody);         
        }

        // With _snd true, the first row is forced as the selection and its track is loaded at
        // once; tracks are looked up in trackList first, then in trackBassList.
        if (_snd)
            if (itemOne)        
            {
                print("11");
                currentMelody = itemOne.nameText.text;

                clickTrack(itemOne);                
                Chord.Track tr = game.chords.trackList.FirstOrDefault(x => x.title == currentMelody) ?? game.chords.trackBassList.FirstOrDefault(x => x.title == currentMelody);

                if (tr != null)
                {
                    trackInfo = tr;
                    isAutoPlay.Value = false;
                    btnRestart(true);
                }
            }

        // Re-highlights the row whose hidden title equals currentMelody.
        if (currentMelody != null)
        {
            print("22");
            clickTrack(melodyItemList.FirstOrDefault(x => x.nameText.text == currentMelody));
        }
    }

    /// <summary>
    /// Every row goes back to IdleIcon except rows already showing lockSelectedSpriteList[0], which
    /// keep that sprite; the chosen row then gets lockSelectedSpriteList[1].
    /// </summary>
    public void clickTrack(MelodyItem melody)
    {
        foreach (MelodyItem item in melodyItemList)
        {
            if (item.iconImage.sprite != lockSelectedSpriteList[0])
                item.iconImage.sprite = IdleIcon;
        }

        melody.iconImage.sprite = lockSelectedSpriteList[1];
    }

    /// <summary>
    /// Loads the selected title into trackInfo and restarts. If no track has that title, the
    /// previous track stays loaded; the list closes either way.
    /// </summary>
    public void btnOkTrack()
    {
        if (currentMelody != null)
        {
            game.ui.clickSnd.Play();

            Chord.Track tr = game.chords.trackList.FirstOrDefault(x => x.title == currentMelody) ?? game.chords.trackBassList.FirstOrDefault(x => x.title == currentMelody);

            if (tr != null)
            {
                trackInfo = tr;
                isAutoPlay.Value = false;
                btnRestart(true);
            }

            melodyObj.SetActive(false);
        }
    }
    /// <summary>
    /// Closes without loading; currentMelody keeps the last clicked title even though trackInfo is
    /// unchanged.
    /// </summary>
    public void btnCloseTrack()
    {
        melodyObj.SetActive(false);
        game.ui.clickSnd.Play();
    }
    #endregion "Обработка кнопок"

    /// <summary>
    /// Runs only while isPlay is set and columns remain. Every 60/pace seconds it loads and
    /// highlights column num, then sounds it in auto-play or, in manual play, stops on it if it has
    /// notes, and advances num. A pace of 0 makes the interval infinite, so no step ever happens.
    /// </summary>
    void Update()
    {
        if (isPlay && num < track[0].Count)
        {
            timer += Time.deltaTime;

            if (timer >= (60 / pace))
            {
                timer = 0;
                ChangeTakt(num);
                ShowSelectedStrun(num);

                if (isAutoPlay.Value)
                    PlaySound(num);                
                else
                {
                    if (checkTakt(num))
                        isPlay = false;
                }
                    
                num++;
            }

            // Scrolls the strip smoothly between steps: with pace 120 (0.5 s per column), num 3
            // and timer 0.25, x = 330 + 225 + 0.5 × 75 = 592.5.
            pathTakt.localPosition = new Vector3(otstupX + (num * width) + (timer / (60 / pace)) * width, 0, 0);
        }        
    }
}
