/*
 * Sends lucky-draw and tournament prize entries to a web endpoint as form posts. Each public
 * SubmitPrize overload starts a delayed upload coroutine, shows the success popup at once, and
 * logs two analytics events. The popup therefore appears without waiting for the server's reply.
 * Both coroutines build their form through GetWWWResponseNonBlocking, wait for the request, and
 * parse the reply body into a LuckDraw.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class PrizeSubmitter : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts can call SubmitPrize only after this component has
    /// awakened.
    /// </summary>
    public static PrizeSubmitter instance;
    public PrizeSuccessfulPopup prizeSuccessfulPopup;

    private void Awake()
    {
        instance = this;
    }

    public void SubmitPrize(string prizeID)
    {
        StartCoroutine(SubmitTournamentPrizeRoutine(prizeID));
        prizeSuccessfulPopup.ShowSuccessMessageFor(prizeID);
        FirebaseAnalytics.LogEvent("PrizeEntryEvent", "PrizeClaimed", prizeID);
        // The second event uses the prize ID as its parameter name and the device's unique ID as
        // the value.
        FirebaseAnalytics.LogEvent("PrizeEntryEvent", prizeID, Constants.GetUniqueID());
    }

    public void SubmitPrize(string matchID, string prizeID)
    {
        StartCoroutine(SubmitPrizeRoutine(matchID, prizeID));
        prizeSuccessfulPopup.ShowSuccessMessageFor(prizeID);
        FirebaseAnalytics.LogEvent("PrizeEntryEvent", "PrizeClaimed", prizeID);
        FirebaseAnalytics.LogEvent("PrizeEntryEvent", prizeID, Constants.GetUniqueID());
    }

    public IEnumerator SubmitPrizeRoutine(string matchID, string prizeID)
    {
        // The upload starts three seconds after the call. If this object is disabled or destroyed
        // first, the coroutine stops and nothing is sent.
        yield return new WaitForSeconds(3f);
        Debug.Log("GT> -- SUBMIT PRIZE -- " + matchID + " - " + prizeID);
        // Sends the match and prize IDs along with the player details stored in PlayerPrefs.
        // "using var" disposes the request when the coroutine finishes.
        using var www = GetWWWResponseNonBlocking(new NameValueCollection()
        {
            { "matchID", matchID },
            { "prizeID", prizeID },
            { "userID", Constants.GetUniqueID() },
            { "Name", PlayerPrefs.GetString("userName") },
            { "Phone", PlayerPrefs.GetString("userPhone") },
            { "CNIC", PlayerPrefs.GetString("CNIC") },
            { "Email", PlayerPrefs.GetString("username") },
            { "Password", string.Empty },
        }, "https://us-central1-YOUR_PROJECT_ID.cloudfunctions.net/webApi/v1/luckyDraw");
        
        Debug.Log("GT> SubmitPrizeRoutine()");
        // Yielding the WWW object suspends the coroutine until the request completes.
        yield return www;
        Debug.Log(www.text);

        // Throws on a null result, for example when the reply body is empty.
        LuckDraw jsonDeserealizedData = JsonConvert.DeserializeObject<LuckDraw>(www.text);

        LuckDraw responseSubmit = new LuckDraw
        {
            Message = jsonDeserealizedData.Message,
            statusCode = jsonDeserealizedData.statusCode
        };

    }

    public IEnumerator SubmitTournamentPrizeRoutine(string prizeID)
    {
        yield return new WaitForSeconds(3f);
        Debug.Log("GT> -- SUBMIT TOURNAMENT -- " + prizeID);
        using var www = GetWWWResponseNonBlocking(new NameValueCollection()
        {
            { "prizeID", prizeID },
            { "userID", Constants.GetUniqueID() },
        }, "https://us-central1-YOUR_PROJECT_ID.cloudfunctions.net/webApi/v1/tournament");
        
        Debug.Log("GT> SubmitTournamentPrizeRoutine()");
        yield return www;
        Debug.Log(www.text);

        LuckDraw jsonDeserealizedData = JsonConvert.DeserializeObject<LuckDraw>(www.text);

        LuckDraw responseSubmit = new LuckDraw
        {
            Message = jsonDeserealizedData.Message,
            statusCode = jsonDeserealizedData.statusCode
        };

    }

    /// <summary>
    /// Adds every value of each key as its own field, so a key with two values posts twice. Returns
    /// at once, with the request already in flight.
    /// </summary>
    public static WWW GetWWWResponseNonBlocking(NameValueCollection nvc, string url)
    {
        WWWForm form = new WWWForm();
        foreach (string key in nvc)
        {
            foreach (string value in nvc.GetValues(key))
            {
                form.AddField(key, value);
            }
        }

        return new WWW(url, form);
    }
}
