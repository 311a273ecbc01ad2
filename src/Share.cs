/*
 * Hands text, a screenshot or an audio file to Android's share sheet by building ACTION_SEND
 * intents through JNI and starting them from Unity's current activity. The public On* methods pick
 * a coroutine and, in the Editor, only write a log line instead. Each coroutine first waits for
 * the end of the frame. The screenshot path captures the screen in OnShareTextWithImage, saves it
 * as a PNG in SaveAndShare and attaches it through a FileProvider content URI. The audio path
 * attaches an existing file from the caller's path in the same way.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using System.IO;

public class Share : MonoBehaviour
{
    /// <summary>
    /// A plain-text share: the intent carries only EXTRA_TEXT with the MIME type text/plain.
    /// </summary>
    IEnumerator ShareAndroidText(string text)
    {
        yield return new WaitForEndOfFrame();
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);

        yield break;
    }

    /// <summary>
    /// Takes ownership of texture: it is encoded and destroyed here, then the PNG is written to
    /// persistentDataPath/filename.png, replacing any earlier file of that name.
    /// </summary>
    IEnumerator SaveAndShare(string text, Texture2D texture, string filename)
    {
        yield return new WaitForEndOfFrame();

        byte[] bytes = texture.EncodeToPNG();
        Destroy(texture);
        var path = Application.persistentDataPath + "/" + filename + ".png";
        File.WriteAllBytes(path, bytes);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "image/*");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass providerClass = new AndroidJavaClass("androidx.core.content.FileProvider");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", path);
        // A content: URI from the host app's FileProvider; Android 7 and later refuse file: URIs.
        AndroidJavaObject uriObject = providerClass.CallStatic<AndroidJavaObject>("getUriForFile", currentActivity, Application.identifier + ".fileprovider", fileObject);
        // EXTRA_STREAM and the read-permission grant are added only when the file exists;
        // otherwise the intent still starts with just the text.
        var fileExist = fileObject.Call<bool>("exists");
        Debug.Log("File exist : " + fileExist);

        if (fileExist)
        {
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("addFlags", intentClass.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION"));
        }

        currentActivity.Call("startActivity", intentObject);

        yield break;
    }

    IEnumerator ShareTextAudio(string text, string path)
    {
        yield return new WaitForEndOfFrame();

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "audio/*");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass providerClass = new AndroidJavaClass("androidx.core.content.FileProvider");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", path);
        AndroidJavaObject uriObject = providerClass.CallStatic<AndroidJavaObject>("getUriForFile", currentActivity, Application.identifier + ".fileprovider", fileObject);
        var fileExist = fileObject.Call<bool>("exists");
        Debug.Log("File exist : " + fileExist);

        if (fileExist)
        {
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("addFlags", intentClass.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION"));
        }

        currentActivity.Call("startActivity", intentObject);

        yield break;
    }

    /// <summary>
    /// Outside the Editor, starts the plain-text share coroutine.
    /// </summary>
    public void OnShareSimpleText(string text)
    {
        if (Application.isEditor)
        {
            Debug.Log("Share with image");
        }
        else
        {
            StartCoroutine(ShareAndroidText(text));
        }
    }

    public void OnShareTextWithImage(string text, string filename)
    {
        if (Application.isEditor)
        {
            Debug.Log("Share with image");
        }
        else
        {
            // Waits for the end of the frame so that ReadPixels copies the finished frame into a
            // screen-sized Texture2D. Apply uploads the pixels before SaveAndShare receives the
            // texture, and Take(1) limits this to a single capture.
            Observable.EveryEndOfFrame()
                .Take(1)
                .SelectMany((l) => Observable.Return(new Texture2D(Screen.width, Screen.height)))
                .Do((t) => t.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0))
                .Do((t) => t.Apply())
                .Subscribe((t) => StartCoroutine(SaveAndShare(text, t, filename)));
        }
    }

    /// <summary>
    /// Outside the Editor, shares the audio file at path along with the text.
    /// </summary>
    public void OnShareTextWithAudio(string text, string path)
    {
        if (Application.isEditor)
        {
            Debug.Log("Share with audio");
        }
        else
        {
            StartCoroutine(ShareTextAudio(text, path));
        }
    }
}
