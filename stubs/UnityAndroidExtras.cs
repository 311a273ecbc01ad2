// Stand-in for the UnityAndroidExtras plugin (toasts and alerts on the phone): prints them. The
// phone reports an alert's button press through the plugin's callback methods below.
using System;
using UnityEngine;

public class UnityAndroidExtras
{
    public static UnityAndroidExtras instance = new UnityAndroidExtras();
    public static event Action onAlertViewButtonClicked, onAlertViewNegativeButtonClicked;

    public void Init() => Debug.Log("android extras: init");
    public void makeToast(string text, int length) => Debug.Log("toast: " + text);
    public void alert(string text, string okText, string cancelText = null) =>
        Debug.Log("alert: " + text + " [" + okText + "]" + (cancelText == null ? "" : " [" + cancelText + "]"));

    public static void alertViewButtonClicked() => onAlertViewButtonClicked?.Invoke();
    public static void alertViewNegativeButtonClicked() => onAlertViewNegativeButtonClicked?.Invoke();
}
