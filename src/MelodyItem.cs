/*
 * Holds the UI references of one melody-list row, which PlayMode fills.
 */
using UnityEngine;
using CI.QuickSave;
using UnityEngine.UI;

public class MelodyItem : MonoBehaviour
{
    public Button button;
    public Image iconImage;
    public Text nameText;
    public Chord.Track track;
    public Text nameText2;
}
