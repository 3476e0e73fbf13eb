/*
 * Keeps each match's score in PlayerPrefs under the key "Score" + matchID, and keeps a copy of the
 * server's values in dbScores. RetrieveScore posts the device id, reads back a JSON array of
 * matchID and score pairs, records each one and raises any lower local score to it, then sets
 * isScoreRetrieved. On failure it shows a popup and does not set the flag. SubmitScore writes the
 * local score first and then posts it, so dbScores changes only once a post succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Keeps each match's score on the device and on the score server. Kept across scenes.
/// </summary>
public class ScoreSubmitter : MonoBehaviour
{
    public static ScoreSubmitter instance;

    public string currMatchID;
    public int localSaveScore;
    public bool isScoreRetrieved;

    /// <summary>
    /// The server's score of each match, as last retrieved or submitted.
    /// </summary>
    Dictionary<string, int> dbScores = new Dictionary<string, int>();

    void Awake()
    {
        // A reloaded scene brings another one; the first stays.
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void RetrieveScore()
    {
        StartCoroutine(RetrieveScoreRoutine());
    }

    IEnumerator RetrieveScoreRoutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("ID", Constants.GetUniqueID());
        UnityWebRequest www = UnityWebRequest.Post("https://score-api.example/webApi/v1/getScore", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError("GT> Get score failed");
            UserLogin.instance.getScoreErrorPopup.SetActive(true);
            yield break;
        }

        // A lower local score is raised to the server's.
        foreach (JToken matchScore in JArray.Parse(www.downloadHandler.text))
        {
            string matchID = (string)matchScore["matchID"];
            // A missing or non-numeric score makes this cast throw, which ends the routine before
            // isScoreRetrieved is set.
            dbScores[matchID] = (int)matchScore["score"];
            // For example, a local 40 against a server 55 becomes 55, while a local 70 stays 70
            // and is not sent back from here.
            if (GetScore(matchID) < dbScores[matchID])
            {
                PlayerPrefs.SetInt("Score" + matchID, dbScores[matchID]);
            }
        }
        isScoreRetrieved = true;
    }

    public int GetScore(string matchID)
    {
        // PlayerPrefs.GetInt gives 0 for an absent key, so a match with no saved score reads as 0.
        return PlayerPrefs.GetInt("Score" + matchID);
    }

    public int GetDbScore(string matchID)
    {
        int score;
        // This gives 0 for a match the server never reported and that was never submitted
        // successfully.
        return dbScores.TryGetValue(matchID, out score) ? score : 0;
    }

    /// <summary>
    /// Saves the score on the device and sends it.
    /// </summary>
    public void SubmitScore(string matchID, int score)
    {
        PlayerPrefs.SetInt("Score" + matchID, score);
        // localSaveScore follows only the match in currMatchID; scores for other matches change
        // only the stored value.
        if (matchID == currMatchID)
        {
            localSaveScore = score;
        }
        ForceSubmitScore(matchID, score);
    }

    public void ForceSubmitScore(string matchID, int score)
    {
        // This posts without touching PlayerPrefs or localSaveScore, so the value sent can differ
        // from the one on the device.
        StartCoroutine(SubmitScoreRoutine(matchID, score));
    }

    IEnumerator SubmitScoreRoutine(string matchID, int score)
    {
        WWWForm form = new WWWForm();
        form.AddField("ID", Constants.GetUniqueID());
        form.AddField("matchID", matchID);
        form.AddField("score", score.ToString());
        UnityWebRequest www = UnityWebRequest.Post("https://score-api.example/webApi/v1/submitScore", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError("GT> Submit score failed for " + matchID);
        }
        else
        {
            // Only a successful post updates the copy. After a failure, GetDbScore keeps the older
            // value while PlayerPrefs already holds the new one.
            dbScores[matchID] = score;
        }
    }
}
