/*
 * Holds inspector-edited data: two lists of named chord shapes, each a list of fret numbers, and
 * two lists of tracks with title, artist, tempo and tab text.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chord : MonoBehaviour
{
    [System.Serializable]
    public class Composition    {
        public string name;
        [Range(6, -1)]
        public List<int> frets;
    }
    public List<Composition> dict6;
    public List<Composition> dict4;

    [System.Serializable]
    public class Track
    {
        public string title;
        public string artist;
        public int tempo;
        public string tabs;
    }
    public List<Track> trackList;
    public List<Track> trackBassList;
}
