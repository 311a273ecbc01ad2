/*
 * Holds a fixed table of UI strings keyed by code, each with a Russian and an English text, and
 * resolves a code to the text for the device's system language.
 */
using UnityEngine;

public class LanguageController
{

    public class Trans
    {
        public string code;
        public string[] val;
        public Trans(string code, string[] val)
        {
            this.code = code;
            this.val = val;
        }
    }

    /// <summary>
    /// Each val holds exactly two entries: index 0 is shown for a Russian system language, index 1
    /// for every other language.
    /// </summary>
    public static Trans[] translations = new Trans[] {
        new Trans("ios_alert_title", new string[]{ "Ошибка", "Error" } ),
        new Trans("unity_failed", new string[]{
            "Не удалось загрузить видео. Проверьте соединение с интернетом",
            "Failed to load the video. Check internet connection"
        } ),
        new Trans("record_failed", new string[]{
            "Не удалось определить голос",
            "Unable to determine the voice"
        } ),
        new Trans("video", new string[]{
            "Открыть новый элемент за просмотр рекламы?",
            "Open new element for viewing ads?"
        } ),
        new Trans("yes", new string[]{ "Да", "Yes" } ),
        new Trans("play_now", new string[]{"ИГРАТЬ", "PLAY NOW"} ),
        new Trans("more_games", new string[]{"ДРУГИЕ ИГРЫ", "MORE GAMES"} ),
        new Trans("share", new string[]{ "Текст для шаринга", "Text for sharing" } ),
        new Trans("app_name", new string[]{ "Собирать Оружие Симулятор", "Weapons Builder Simulator" } )
    };

    /// <summary>
    /// Scans the table in order, so with duplicate codes the first one wins; an unknown code comes
    /// back unchanged, e.g. GetString("missing") returns "missing".
    /// </summary>
    public static string GetString(string s)
    {
        for (int i = 0; i < translations.Length; i++)
        {
            if (translations[i].code == s)
            {
                if (Application.systemLanguage == SystemLanguage.Russian)
                    return translations[i].val[0];
                return translations[i].val[1];

            }
        }
        return s;
    }
}
