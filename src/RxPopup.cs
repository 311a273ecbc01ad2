/*
 * Backs the popup offering a new element for watching an ad: init localizes its texts for Russian,
 * and both buttons play the shared click sound.
 */
using UnityEngine;
using MaterialUI;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class RxPopup : MonoBehaviour
{
    public Text messageText;
    public Text yesText;

    public void init()
    {
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            messageText.text = "Открыть новый элемент за просмотр рекламы?";
            yesText.text = "ДА";
        }
    }

    public void OnClosePopupButton()
    {
        Game.instance.ui.clickSnd.Play();       
        gameObject.SetActive(false);

        // Closing also clears Game.instance.disposableAds, dropping the subscriptions held there.
        Game.instance.disposableAds.Clear();
    }    

    public void OnOkPopupButton()
    {
        Game.instance.ui.clickSnd.Play();
    }

}
