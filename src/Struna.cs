using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// One string: plays the clip its chord or tab column gave it; a muted string (source null) stays
/// silent.
/// </summary>
public class Struna : MonoBehaviour
{
    public AudioSource source;
    public bool isBePlay;
    public List<Vector3> pos6and4V3;
    public List<Sprite> struna6and4Sprite;

    public Image image
    {
        get { return GetComponent<Image>(); }
    }

    public void play()
    {
        if (source != null)
            source.Play();
    }
}
