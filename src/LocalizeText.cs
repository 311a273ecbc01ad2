/*
 * For a Russian system language, Awake puts text_ru into the sibling Text, with each NEWLINE
 * marker turned into a line break.
 */
using UnityEngine;
using CI.QuickSave;
using UnityEngine.UI;

public class LocalizeText : MonoBehaviour
{
    public string text_ru;
    void Awake()
    {
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            GetComponent<Text>().text = text_ru.Replace("NEWLINE", "\n");
        }
    }

}
