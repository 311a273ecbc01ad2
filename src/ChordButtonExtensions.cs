/*
 * Shows a chord button as selected or not by swapping its Image sprite between the two sprites
 * held by GitarMode.Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ChordButtonExtensions
{
    private const string SelectIconGameObjectName = "SelectIcon";

    public static void SelectIcon(this Button btn, bool select)
    {
        btn.GetComponent<Image>().sprite = !select ? GitarMode.Instance.UnselectChord : GitarMode.Instance.SelectChord;
    }
    
}
