/*
 * Builds the app's whole object tree in code and returns its Game. Build first fills Chord with
 * fingerings and tab tracks from the tables below and gives each instrument's Sound its clips. It
 * then creates the menu, the popup, the chords screen (BuildChords) and the play screen
 * (BuildPlay). Everything goes under a Canvas that stays inactive until every field and link is
 * set, and one Engine.Frame runs once the Canvas is switched on. Buttons made without an action
 * get their listeners from scripts: UI.init subscribes to the menu ones. All helpers share the
 * sprite cache, which each Build empties first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the objects that the app's scene holds, with the data the inspector would give them,
    /// wires the inspector's button calls, then starts the game.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// This order is the instrument index: the menu buttons, game.soundList and Melodies all
        /// follow it, and index 2, Bass, gets four strings.
        /// </summary>
        public static readonly string[] Instruments = { "Acoustic", "Electric", "Bass", "Classic" };
        /// <summary>
        /// One row per panel of the chord chooser, each holding the names X, Xm and X7. Panels4
        /// does the same for four strings.
        /// </summary>
        static readonly string[][] Panels6 = { new[] { "C", "Cm", "C7" }, new[] { "D", "Dm", "D7" }, new[] { "E", "Em", "E7" }, new[] { "F", "Fm", "F7" }, new[] { "G", "Gm", "G7" }, new[] { "A", "Am", "A7" } };
        static readonly string[][] Panels4 = { new[] { "E", "Em", "E7" }, new[] { "A", "Am", "A7" }, new[] { "D", "Dm", "D7" }, new[] { "G", "Gm", "G7" } };
        /// <summary>
        /// Chords in this list get a lock button on top of them in Panel.
        /// </summary>
        static readonly string[] Locked = { "C7", "D7", "E7", "Fm", "F7", "G7", "A7" };
        /// <summary>
        /// Labels of the top chord buttons, one per button: Top6 makes six buttons and Top4 makes
        /// four.
        /// </summary>
        static readonly string[] Top6 = { "C", "D", "E", "F", "G", "A7" };
        static readonly string[] Top4 = { "E", "A", "D", "G" };

        /// <summary>
        /// Maps lower-case chord names to one number per string, six here and four in Fingers4.
        /// Build copies each array into a Chord.Composition.
        /// </summary>
        static readonly Dictionary<string, int[]> Fingers6 = new Dictionary<string, int[]>
        {
            ["c"] = new[] { -1, 3, 2, 0, 1, 0 }, ["cm"] = new[] { -1, 3, 5, 5, 4, 3 }, ["c7"] = new[] { -1, 3, 2, 3, 1, 0 },
            ["d"] = new[] { -1, -1, 0, 2, 3, 2 }, ["dm"] = new[] { -1, -1, 0, 2, 3, 1 }, ["d7"] = new[] { -1, -1, 0, 2, 1, 2 },
            ["e"] = new[] { 0, 2, 2, 1, 0, 0 }, ["em"] = new[] { 0, 2, 2, 0, 0, 0 }, ["e7"] = new[] { 0, 2, 0, 1, 0, 0 },
            ["f"] = new[] { 1, 3, 3, 2, 1, 1 }, ["fm"] = new[] { 1, 3, 3, 1, 1, 1 }, ["f7"] = new[] { 1, 3, 1, 2, 1, 1 },
            ["g"] = new[] { 3, 2, 0, 0, 0, 3 }, ["gm"] = new[] { 3, 5, 5, 3, 3, 3 }, ["g7"] = new[] { 3, 2, 0, 0, 0, 1 },
            ["a"] = new[] { -1, 0, 2, 2, 2, 0 }, ["am"] = new[] { -1, 0, 2, 2, 1, 0 }, ["a7"] = new[] { -1, 0, 2, 0, 2, 0 },
        };
        static readonly Dictionary<string, int[]> Fingers4 = new Dictionary<string, int[]>
        {
            ["e"] = new[] { 0, 2, 2, 1 }, ["em"] = new[] { 0, 2, 2, 0 }, ["e7"] = new[] { 0, 2, 0, 1 },
            ["a"] = new[] { -1, 0, 2, 2 }, ["am"] = new[] { -1, 0, 2, 1 }, ["a7"] = new[] { -1, 0, 2, 0 },
            ["d"] = new[] { -1, 5, 4, 2 }, ["dm"] = new[] { -1, 5, 3, 2 }, ["d7"] = new[] { -1, 5, 4, 5 },
            ["g"] = new[] { 3, 2, 0, 0 }, ["gm"] = new[] { 3, 1, 0, 0 }, ["g7"] = new[] { 3, 2, 3, 0 },
        };

        /// <summary>Each melody's tempo and notes, one column each: "string:fret" (string 1 is the highest), "+" joins notes, "-" rests.</summary>
        static readonly (string title, int tempo, string notes)[] Tracks =
        {
            ("Ode", 120, "1:0 - 1:0 - 1:1 - 1:3 - 1:3 - 1:1 - 1:0 - 2:3 - 2:1 - 2:1 - 2:3 - 1:0 - 1:0 - 2:3 - 2:3"),
            ("Smoke", 100, "4:0+3:0 - 4:3+3:3 - 4:5+3:5 - - 4:0+3:0 - 4:3+3:3 - 4:6+3:6 4:5+3:5 - -"),
            ("Scale", 90, "6:0 6:2 6:4 5:0 5:2 5:4 4:1 4:2 4:4 3:1 3:2 2:0 2:2 1:0"),
        };
        /// <summary>
        /// Written for strings 1 to 4 and turned into four tab lines by Tab(4, ...).
        /// </summary>
        static readonly (string title, int tempo, string notes)[] BassTracks =
        {
            ("Groove", 95, "4:0 - 4:0 4:3 - 3:0 - 3:2 4:0 - 4:5 -"),
            ("Walk", 110, "4:3 3:2 3:5 2:2 2:5 1:2 1:4 1:5 - 1:5 1:4 1:2"),
        };
        /// <summary>
        /// One list of titles per instrument, in Instruments order. Bass, at index 2, gets the two
        /// BassTracks titles.
        /// </summary>
        static readonly string[][] Melodies = { new[] { "Ode", "Smoke" }, new[] { "Smoke", "Scale" }, new[] { "Groove", "Walk" }, new[] { "Scale", "Ode" } };

        /// <summary>
        /// Within one Build the same name gives the same Sprite. A cached entry that tests false is
        /// replaced by a new one.
        /// </summary>
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// <summary>A blank placeholder sprite, one per name.</summary>
        static Sprite Sprite(string name) =>
            sprites.TryGetValue(name, out var s) && s ? s : sprites[name] = new Sprite { name = name };

        /// <summary>
        /// The object is parented first, then its components are added in the given order.
        /// </summary>
        static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        static Text Label(string name, Transform parent, string text)
        {
            var label = Make(name, parent, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// The label child is named Text, which Build later reaches through Child("Text"). A button
        /// given no action gets its listeners elsewhere.
        /// </summary>
        static Button MakeButton(string name, Transform parent, float x, float y, Action onClick = null, string label = null)
        {
            var button = Make(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            button.image.sprite = Sprite("button");
            button.transform.localPosition = new Vector3(x, y, 0);
            if (label != null) Label("Text", button.transform, label);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>A tab in the app's format: one line a string, '$' between strings, '#' at the end.</summary>
        static string Tab(int strings, string notes)
        {
            // Each column becomes one character per string. For Tab(6, "1:0 - 2:3+1:1"), string 1
            // reads "0-1", string 2 reads "--3" and strings 3 to 6 read "---", giving
            // "0-1$--3$---$---$---$---#".
            var columns = notes.Split(' ');
            return string.Join("$", Enumerable.Range(1, strings).Select(s =>
                string.Concat(columns.Select(c => c.Split('+').FirstOrDefault(n => n.StartsWith(s + ":"))?.Substring(2) ?? "-")))) + "#";
        }

        /// <summary>
        /// Always makes six Struna objects, String1 to String6. Each gets its six-string y and then
        /// its four-string y, with the two sprites in the same order.
        /// </summary>
        static List<Struna> Strings(Transform parent, float[] six, float[] four)
        {
            var holder = Make("Strings", parent).transform;
            return Enumerable.Range(0, 6).Select(k =>
            {
                var struna = Make("String" + (k + 1), holder, typeof(Image), typeof(Struna)).GetComponent<Struna>();
                struna.pos6and4V3.AddRange(new[] { new Vector3(0, six[k], 0), new Vector3(0, four[k], 0) });
                struna.struna6and4Sprite.AddRange(new[] { Sprite("string6"), Sprite("string4") });
                return struna;
            }).ToList();
        }

        /// <summary>A square sprite whose texture is opaque where inside says so.</summary>
        static Sprite Shape(string name, int size, Func<int, int, bool> inside, float border = 0, bool readable = true)
        {
            // Pixels are white where inside returns true and clear elsewhere. The sprite spans the
            // whole texture and uses the same border on all four sides.
            var texture = new Texture2D(size, size) { name = name, isReadable = readable };
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++) texture.SetPixel(x, y, inside(x, y) ? Color.white : Color.clear);
            return new Sprite { name = name, texture = texture, textureRect = new Rect(0, 0, size, size), border = new Vector4(border, border, border, border) };
        }

        public static Game Build()
        {
            // Emptying the cache makes a second Build create new sprites instead of reusing those
            // from the first.
            Engine.Reset();
            sprites.Clear();
            var canvas = new GameObject("Canvas");
            // The tree is built under an inactive root. In Unity, Awake waits until the
            // component's object is active, so Sound.Awake, for example, finds clipList already
            // filled.
            canvas.SetActive(false);
            var root = canvas.transform;
            var game = canvas.AddComponent<Game>();
            var chords = canvas.AddComponent<Chord>();
            var ui = canvas.AddComponent<UI>();
            canvas.AddComponent<Share>();
            canvas.AddComponent<Constant>();
            canvas.AddComponent<AndroidExtras>();
            // One click sound, shared by all the UI button handlers.
            ui.clickSnd = canvas.AddComponent<AudioSource>();
            ui.clickSnd.clip = new AudioClip { name = "click", length = 0.2f };
            game.ui = ui;
            game.chords = chords;

            chords.dict6.AddRange(Fingers6.Select(f => new Chord.Composition { name = f.Key, frets = f.Value.ToList() }));
            chords.dict4.AddRange(Fingers4.Select(f => new Chord.Composition { name = f.Key, frets = f.Value.ToList() }));
            // Artist stays empty. Guitar tabs get six lines and bass tabs four.
            chords.trackList.AddRange(Tracks.Select(t => new Chord.Track { title = t.title, artist = "", tempo = t.tempo, tabs = Tab(6, t.notes) }));
            chords.trackBassList.AddRange(BassTracks.Select(t => new Chord.Track { title = t.title, artist = "", tempo = t.tempo, tabs = Tab(4, t.notes) }));

            var sounds = Make("Sounds", root).transform;
            for (int n = 0; n < 4; n++)
            {
                var sound = Make(Instruments[n], sounds, typeof(Sound)).GetComponent<Sound>();
                // Each string gets fretCount clips named by string and fret. With fretCount 10,
                // acoustic_s2_f3 sits at list index 13, which Sound.Awake places at sound[1 + 13 /
                // 10, 13 % 10], that is sound[2, 3].
                for (int s = 1; s <= (n == 2 ? 4 : 6); s++)
                    for (int f = 0; f < sound.fretCount; f++)
                        sound.clipList.Add(new AudioClip { name = Instruments[n].ToLower() + "_s" + s + "_f" + f, length = 1.5f });
                game.soundList.Add(sound);
            }

            // Prefabs live under an inactive holder, so they are never active in the hierarchy
            // themselves.
            var prefabs = Make("Prefabs", root);
            prefabs.SetActive(false);
            // Hidden at start. The lock buttons made in Panel show it.
            var popup = Make("Popup", root, typeof(RxPopup)).GetComponent<RxPopup>();
            popup.gameObject.SetActive(false);
            popup.messageText = Label("Message", popup.transform, "Open new element for viewing ads?");
            // yesText is the Yes button's label, reached through its Text child.
            popup.yesText = MakeButton("Yes", popup.transform, -100, -100, popup.OnOkPopupButton, "YES").gameObject.Child("Text").GetComponent<Text>();
            MakeButton("Close", popup.transform, 100, -100, popup.OnClosePopupButton);
            game.rxPopup = popup;

            var menu = Make("Menu", root);
            ui.menuObj = menu;
            // Instrument buttons sit at x -300, -100, 100 and 300, with no action attached here.
            for (int n = 0; n < 4; n++) ui.instrumentButtons.Add(MakeButton(Instruments[n], menu.transform, -300 + 200 * n, 400, null, Instruments[n]));
            // Shaped taps: a round simple image, a sliced one with cut corners, and one whose texture is not readable.
            var round = ui.instrumentButtons[0];
            // A circle of radius 5 around (4.5, 4.5): pixel (0, 0) gives 40.5, above 25, so it is
            // clear, while (4, 0) gives 20.5 and is opaque.
            round.image.sprite = Shape("round", 10, (x, y) => (x - 4.5f) * (x - 4.5f) + (y - 4.5f) * (y - 4.5f) <= 25);
            round.gameObject.AddComponent<CustomShapeButton>();
            var sliced = ui.instrumentButtons[1];
            // Opaque where the distances to the nearest x edge and y edge sum to 3 or more: (0, 0)
            // is clear, while (1, 2) and (0, 5) are opaque. Each corner therefore loses a
            // six-pixel triangle that lies inside the 4-pixel border.
            sliced.image.sprite = Shape("cut_corners", 12, (x, y) => Math.Min(x, 11 - x) + Math.Min(y, 11 - y) >= 3, 4);
            sliced.image.type = Image.Type.Sliced;
            ((RectTransform)sliced.transform).sizeDelta = new Vector2(200, 100);
            sliced.gameObject.AddComponent<CustomShapeButton>();
            // Index 2, Bass, keeps the plain button sprite.
            var unreadable = ui.instrumentButtons[3];
            // Fully opaque, but marked as not readable.
            unreadable.image.sprite = Shape("unreadable", 10, (x, y) => true, 0, false);
            unreadable.gameObject.AddComponent<CustomShapeButton>();
            // Chords gets n 0 and Play gets n 1, matching the mode numbers UI derives from list
            // order. The second item is the Russian label given to LocalizeText.
            foreach (var (mode, n) in new[] { ("Chords", "Аккорды"), ("Play", "Играть") }.Select((m, i) => (m, i)))
            {
                var button = MakeButton(mode.Item1, menu.transform, -100 + 200 * n, 200, null, mode.Item1);
                button.gameObject.AddComponent<ButtonTextFade>();
                button.gameObject.Child("Text").AddComponent<LocalizeText>().text_ru = mode.Item2;
                ui.modeButtons.Add(button);
            }
            // Hidden until a mode opens. UI shows it then and hides it again on back.
            ui.backButton = MakeButton("Back", root, -300, 600, null, "Back");
            ui.backButton.gameObject.SetActive(false);

            BuildChords(game, root, popup.gameObject);
            BuildPlay(game, root, prefabs.transform);

            // The Canvas is switched on only after all wiring is done, and one frame runs before
            // the Game is returned.
            canvas.SetActive(true);
            Engine.Frame();
            return game;
        }

        static void BuildChords(Game game, Transform root, GameObject popup)
        {
            // Starts inactive. UI's chords mode button calls its init and then shows it.
            var gitar = Make("Gitar", root, typeof(GitarMode)).GetComponent<GitarMode>();
            gitar.gameObject.SetActive(false);
            // game.gitar and game.GuitarMode refer to the same component.
            game.gitar = game.GuitarMode = gitar;
            gitar.game = game;
            gitar.SelectChord = Sprite("select");
            gitar.UnselectChord = Sprite("unselect");
            gitar.chord6Obj = Make("Chord6", gitar.transform);
            gitar.chord4Obj = Make("Chord4", gitar.transform);
            // Top buttons form a row at y 300, starting at x -250 in steps of 100. Chord6 holds
            // six of them and Chord4 holds four.
            gitar.Chord6Buttons = Top6.Select((c, i) => TopChord(gitar.chord6Obj.transform, i, c)).ToArray();
            gitar.Chord4Buttons = Top4.Select((c, i) => TopChord(gitar.chord4Obj.transform, i, c)).ToArray();
            gitar.Choose6 = Make("Choose6", gitar.transform);
            gitar.Choose4 = Make("Choose4", gitar.transform);
            foreach (var choose in new[] { gitar.Choose6, gitar.Choose4 })
            {
                // Both choosers sit at x 366 and start hidden.
                choose.transform.localPosition = new Vector3(366, 0, 0);
                choose.SetActive(false);
            }
            // Panel i gets one button per name in row i. The tuple assignments below hand these
            // buttons to the numbered fields.
            var panels6 = Panels6.Select((p, i) => Panel(gitar.Choose6.transform, i, p, popup)).ToArray();
            var panels4 = Panels4.Select((p, i) => Panel(gitar.Choose4.transform, i, p, popup)).ToArray();
            (gitar.Chords61Button, gitar.Chords62Button, gitar.Chords63Button, gitar.Chords64Button, gitar.Chords65Button, gitar.Chords66Button) =
                (panels6[0], panels6[1], panels6[2], panels6[3], panels6[4], panels6[5]);
            (gitar.Chords41Button, gitar.Chords42Button, gitar.Chords43Button, gitar.Chords44Button) = (panels4[0], panels4[1], panels4[2], panels4[3]);
            gitar.ShowChordChoose = MakeButton("ShowChordChoose", gitar.transform, 440, -300);
            // The six-string y values match the play screen's. The four-string ones differ: play
            // puts strings 5 and 6 at 0, this screen puts strings 1 and 2 there.
            gitar.strunList = Strings(gitar.transform, new float[] { 250, 150, 50, -50, -150, -250 }, new float[] { 0, 0, 150, 50, -50, -150 });
        }

        static Button TopChord(Transform parent, int i, string chord)
        {
            // Named Chord1 upward. The label is a ChordText child, not the Text child MakeButton
            // would make.
            var button = MakeButton("Chord" + (i + 1), parent, -250 + 100 * i, 300);
            Label("ChordText", button.transform, chord);
            return button;
        }

        static Button[] Panel(Transform parent, int i, string[] chords, GameObject popup)
        {
            var panel = Make("Panel" + (i + 1), parent).transform;
            // Panel1 sits at y 250 and each following panel 100 lower, down to -250 for Panel6.
            panel.localPosition = new Vector3(0, 250 - 100 * i, 0);
            return chords.Select((c, k) =>
            {
                // Each button is named after its chord and placed at x -100, 0 or 100 within its
                // panel.
                var button = MakeButton(c, panel, -100 + 100 * k, 0);
                Label("ChordText", button.transform, c);
                // The lock covers the chord: its tap offers the popup that unlocks it.
                if (Locked.Contains(c)) MakeButton("LockButton", button.transform, 0, 0, () => popup.SetActive(true));
                return button;
            }).ToArray();
        }

        static void BuildPlay(Game game, Transform root, Transform prefabs)
        {
            var play = Make("Play", root, typeof(PlayMode)).GetComponent<PlayMode>();
            // Starts inactive. UI's play mode button shows it.
            play.gameObject.SetActive(false);
            game.play = play;
            play.game = game;
            play.struneColor = new Color(1, 0.8f, 0);
            play.dotPlaySprite = Sprite("dot_play");
            play.dotDefaultSprite = Sprite("dot");
            play.IdleIcon = Sprite("idle");
            play.lockSelectedSpriteList.AddRange(new[] { Sprite("lock"), Sprite("selected") });
            play.playPauseSpriteList.AddRange(new[] { Sprite("play"), Sprite("pause") });
            play.pathTakt = Make("Strip", play.transform).transform;
            // Takt and Takt4 are built the same way, each with six slots.
            play.taktPrefab = TaktPrefab("Takt", prefabs);
            play.takt4Prefab = TaktPrefab("Takt4", prefabs);
            play.strunList = Strings(play.transform, new float[] { 250, 150, 50, -50, -150, -250 }, new float[] { 150, 50, -50, -150, 0, 0 });
            play.playPauseBtn = MakeButton("AutoPlay", play.transform, -200, -400, play.btnAutoPlay);
            // Restart and PlayList go through lambdas because their methods take an argument.
            MakeButton("Restart", play.transform, 0, -400, () => play.btnRestart(false));
            MakeButton("PlayList", play.transform, 200, -400, () => play.btnShowPlayList(false));
            play.melodyObj = Make("Melodies", play.transform);
            play.melodyListTrans = Make("List", play.melodyObj.transform).transform;
            MakeButton("Ok", play.melodyObj.transform, -100, -300, play.btnOkTrack);
            MakeButton("Close", play.melodyObj.transform, 100, -300, play.btnCloseTrack);
            // One TrackGitar per instrument, with every title marked open.
            foreach (var names in Melodies)
                play.trackGitar.Add(new PlayMode.TrackGitar { nameTrack = names.ToList(), isOpen = names.Select(_ => true).ToList() });

            // The melody prefab's button field points to its own Button.
            var melody = Make("Melody", prefabs, typeof(MelodyItem), typeof(Image), typeof(Button)).GetComponent<MelodyItem>();
            melody.button = melody.GetComponent<Button>();
            melody.iconImage = Make("Icon", melody.transform, typeof(Image)).GetComponent<Image>();
            melody.iconImage.sprite = Sprite("idle");
            melody.nameText = Label("Name", melody.transform, "");
            melody.nameText2 = Label("Name2", melody.transform, "");
            Make("Divider", melody.transform);
            play.melodyPrefab = melody.gameObject;
        }

        static GameObject TaktPrefab(string name, Transform prefabs)
        {
            // A 75 by 600 column of six slots, from y 250 down to -250 in steps of 100.
            var takt = Make(name, prefabs, typeof(Takt)).GetComponent<Takt>();
            ((RectTransform)takt.transform).sizeDelta = new Vector2(75, 600);
            for (int k = 0; k < 6; k++)
            {
                var slot = Make("Slot" + (k + 1), takt.transform, typeof(Image));
                slot.transform.localPosition = new Vector3(0, 250 - 100 * k, 0);
                slot.GetComponent<Image>().sprite = Sprite("dot");
                // imageList and textList get one entry per slot, so index k in both lists is slot
                // k+1.
                takt.imageList.Add(slot.GetComponent<Image>());
                takt.textList.Add(Label("Text", slot.transform, ""));
            }
            return takt.gameObject;
        }
    }
}
