/*
 * Signs the device in by posting its unique ID as a form, then chains to the score request, and
 * offers retry entry points that hide an error popup before calling the score or time managers
 * again. StartLoginProcess shows loginErrorPopup on a network or HTTP failure; on success it saves
 * the reply's flag to PlayerPrefs as "userFlag" before asking for the score. Awake publishes the
 * component through the static instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using System.Collections.Specialized;
using Random = UnityEngine.Random;

public class UserLogin : MonoBehaviour
{

    public static UserLogin instance;
    public GameObject loginErrorPopup, getScoreErrorPopup;
    public GameObject updateTimePopup;
    public LogInResponse logInResponse;   
    
	void Awake ()
    {
        instance = this;
	}

    public void SendLoginRequest()
    {
        loginErrorPopup.SetActive(false);
        StartCoroutine(StartLoginProcess());
    }

    public void SendScoreRequest()
    {
        getScoreErrorPopup.SetActive(false);
        ScoreSubmitter.instance.RetrieveScore();
    }

    public void SendTimeRequest()
    {
        updateTimePopup.gameObject.SetActive(false);
        TimeManager.instance.CallUpdateTime();
    }

    #region [RESTAPI CALLS]
    public IEnumerator StartLoginProcess()
    {
        Debug.Log("GT> - Login with - " + Constants.GetUniqueID());

        NameValueCollection post = new NameValueCollection
        {            
            {"ID", Constants.GetUniqueID() }
        };


        using UnityWebRequest www = GetWWWResponseNonBlocking(post);
        // After ten seconds without completion the request ends as an error, and the popup
        // appears.
        www.timeout = 10;
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError("GT> Login failed");            
            loginErrorPopup.SetActive(true);
        }
        else
        {

            LogInResponse response = JsonConvert.DeserializeObject<LogInResponse>(www.downloadHandler.text);

            PlayerPrefs.SetInt("userFlag", response.flag);

            Debug.Log("GT> Login response: " + response.Message + ", " + response.statusCode + ", " + response.flag + ", " + response.TotalScore);
            SendScoreRequest();

        }
    }

    public static UnityWebRequest GetWWWResponseNonBlocking(NameValueCollection nvc)
    {
        string url = "https://score-api.example/webApi/v1/signup";

        WWWForm form = new WWWForm();
        // Each value of each key becomes its own form field, so a key holding two values is sent
        // twice.
        foreach (string key in nvc)
        {
            foreach (string value in nvc.GetValues(key))
            {
                form.AddField(key, value);
            }
        }

        // The request is returned unsent; the caller sets the timeout, sends it and disposes it.
        return UnityWebRequest.Post(url, form);
    }
    #endregion
}

[Serializable]
public class LogInResponse
{
    /// <summary>
    /// Auto-properties are filled by Newtonsoft.Json, which JsonUtility would leave untouched;
    /// names match case-insensitively.
    /// </summary>
    public int statusCode { get; set; }
    public int TotalScore { get; set; }
    public int flag { get; set; }
    public string Message { get; set; }
}

[Serializable]
public struct BallDetail
{
    public string matchID;
    public int innings;
    public int overNo;
    public int ballNo;
    public string commentry;
    public string outcome;
    public string userSelection;
    public int pointsEarned;
}
