using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// One column of the tab strip: its column number, a fret text per string slot and its dots.
/// </summary>
public class Takt : MonoBehaviour
{
    public int number;
    public List<Text> textList;
    public List<Image> imageList;
}
