/*
 * Wraps calls from Unity into methods of the current Android activity, reached through
 * UnityPlayer.currentActivity. Each public method looks the activity up again and invokes the Java
 * method of the same name, passing an int where one is taken. The four getters also store the
 * returned value in a public field, so those fields keep their defaults until the matching getter
 * has run. Awake registers the scene component as the shared instance.
 */
using UnityEngine;

public class Constant : MonoBehaviour {
    public static Constant instance;
    public static Constant GetInstance
    {
        get
        {
            if (instance == null) {
                Debug.Log("Constant instance");
                instance = new Constant();
            }
                 
            return instance;
        }
    }
    public int nStatus = 0;
    public bool bReward = true;
    public bool bOrder = true;
    public string sChannel = "none";
    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// The activity is fetched fresh on every call, so no reference to it is kept between calls.
    /// </summary>
    public AndroidJavaObject getAndroidJo()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        return jo;
    }
    /// <summary>
    /// Only for Java methods that take no arguments and return nothing.
    /// </summary>
    public void androidJni(string name)
    {
        getAndroidJo().Call(name);
    }
    public int getStatus()
    {
        nStatus = getAndroidJo().Call<int>("getStatus");
        return nStatus;
    }
    public bool getReward()
    {
        bReward = getAndroidJo().Call<bool>("getReward");
        return bReward;
    }
    public bool getOrder()
    {
        bOrder = getAndroidJo().Call<bool>("getOrder");
        return bOrder;
    }
    public string getChannel()
    {
        sChannel = getAndroidJo().Call<string>("getChannel");
        return sChannel;
    }
    public void openInsert()
    {
        androidJni("openInsert");
    }
    public void openBanner()
    {
        androidJni("openBanner");
    }
    public void destroyBanner()
    {
        androidJni("destroyBanner");
    }
    public void openVideo(int num)
    {
        getAndroidJo().Call("openVideo", num);
    }
    public void exit()
    {
        androidJni("exit");
    }
    public void pay(int num)
    {
        getAndroidJo().Call("pay",num);
    }
    public void gameOver()
    {
        androidJni("gameOver");
    }
    public void changeState(int num)
    {
        Debug.Log("changeState"+num);
        getAndroidJo().Call("changeState", num);
    }
    public void setScene(int num)
    {
        getAndroidJo().Call("setScene", num);
    }

    public void moreGame()
    {
        androidJni("moreGame");
    }
    public void clickYS()
    {
        androidJni("clickYS");
    }
}
