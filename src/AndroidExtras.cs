/*
 * Bridges UI calls to the UnityAndroidExtras singleton: Start initialises it, the public methods
 * forward toast and alert requests, and two handlers log which alert button was pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidExtras : MonoBehaviour {

    /// <summary>
    /// Paired with OnDisable, so the static events never keep handlers of a disabled object.
    /// </summary>
    void OnEnable() {
        UnityAndroidExtras.onAlertViewButtonClicked += onAlertButtonClicked;
        UnityAndroidExtras.onAlertViewNegativeButtonClicked += onAlertNegativeButtonClicked;
    }

    void OnDisable() {
        UnityAndroidExtras.onAlertViewButtonClicked -= onAlertButtonClicked;
        UnityAndroidExtras.onAlertViewNegativeButtonClicked -= onAlertNegativeButtonClicked;
    }

    void Start()
    {
        UnityAndroidExtras.instance.Init();
    }

    void Update () {

    }

    public void showToast(string text)
    {
        UnityAndroidExtras.instance.makeToast(text, 1);
    }

    /// <summary>
    /// The two overloads differ only in whether a cancel label is passed on to alert.
    /// </summary>
    public void showAlertDialog(string alertText, string okText)
    {
        UnityAndroidExtras.instance.alert(alertText, okText);
    }

    public void showAlertDialog(string alertText, string okText, string cancelText)
    {
        UnityAndroidExtras.instance.alert(alertText, okText, cancelText);
    }

    public void onAlertButtonClicked() {
        Debug.Log("positive clicked");
    }
    public void onAlertNegativeButtonClicked()
    {
        Debug.Log("negative clicked");
    }

}
