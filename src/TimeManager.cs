using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The server's time, which question start times and durations are compared with. Kept across
/// scenes.
/// </summary>
public class TimeManager : MonoBehaviour
{
    public static TimeManager instance;

    /// <summary>
    /// Milliseconds since 1970 UTC; between fetches it advances with game time.
    /// </summary>
    public long worldTime;

    void Awake()
    {
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        CallUpdateTime();
    }

    void Update()
    {
        worldTime += (long)(Time.deltaTime * 1000);
    }

    public void CallUpdateTime()
    {
        StartCoroutine(UpdateTime());
    }

    IEnumerator UpdateTime()
    {
        UnityWebRequest www = new UnityWebRequest("https://score-api.example/webApi/v1/time", "GET");
        www.downloadHandler = new DownloadHandlerBuffer();
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError("GT> Time update failed");
            UserLogin.instance.updateTimePopup.SetActive(true);
        }
        else
        {
            worldTime = long.Parse(www.downloadHandler.text);
        }
    }
}
