using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The clips of one instrument as sound[string, fret]: row 0 is unused, rows 1-6 are the strings,
/// fret 0 is the open string. clipList holds fretCount clips per string, string 1 first.
/// </summary>
public class Sound : MonoBehaviour
{
    public List<AudioClip> clipList;
    public int fretCount = 10;
    public AudioSource[,] sound;

    void Awake()
    {
        sound = new AudioSource[7, fretCount];
        for (int i = 0; i < clipList.Count; i++)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = clipList[i];
            sound[1 + i / fretCount, i % fretCount] = source;
        }
    }
}
