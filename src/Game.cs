/*
 * Sets up the scene's shared state in Awake: it keeps the screen awake, publishes the instance,
 * initialises the UI and popups, and records chord unlocks in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class Game : MonoBehaviour {
    [Header("Контроллеры")]
    public UI ui;
    public RxPopup rxPopup;
    public Chord chords;
    public List<Sound> soundList;
    public int choose;
    public int mode = 0;
    public static Game instance;

    public GitarMode gitar;
    public PlayMode play;
    public GitarMode GuitarMode;
    public CompositeDisposable disposableAds;

    void Awake () {
		Screen.sleepTimeout = -1;
		instance = this;
		// Runs after instance is set, so code reached from ui.init can read Game.instance.
		ui.init();
        disposableAds = new CompositeDisposable();
        rxPopup.init();

		// Merges the ten chord button streams and keeps only buttons with no LockButton child. For
		// each chord it writes an unlock key for games 0 to 3: chord text "Am" sets unlock0am
		// through unlock3am to 1.
		var lockRx =
			GuitarMode.Chords61Button.ToObservable()
				.Merge(GuitarMode.Chords62Button.ToObservable())
				.Merge(GuitarMode.Chords63Button.ToObservable())
				.Merge(GuitarMode.Chords64Button.ToObservable())
				.Merge(GuitarMode.Chords65Button.ToObservable())
				.Merge(GuitarMode.Chords66Button.ToObservable())
				.Merge(GuitarMode.Chords41Button.ToObservable())
				.Merge(GuitarMode.Chords42Button.ToObservable())
				.Merge(GuitarMode.Chords43Button.ToObservable())
				.Merge(GuitarMode.Chords44Button.ToObservable())
				.Where(b => b.gameObject.Child("LockButton") == null)
				.Select(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower())
			    .SelectMany(chord => Observable.Range(0, 4).Select(game => "unlock" + game + chord))
				.Subscribe(prefKey => PlayerPrefs.SetInt(prefKey, 1));
	}

    [ContextMenu("Delete Prefs")]
    void deletePrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    public void budan()
    {
        PlayerPrefs.SetInt("lockRock", 1);
    }


}
