/*
 * Gates app start on a version check: it reads the Versions node from the Firebase Realtime
 * Database, compares its Android currentVersion with Application.version, and either shows the
 * update dialog or starts the device login. After login begins it polls every frame until
 * ScoreSubmitter reports the score retrieved, then loads the Activity scene. isComplete is shared
 * with a ten-second timer that shows the internet dialog if neither outcome has arrived;
 * ReLoadScene restarts the sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

using Firebase.Database;
using Firebase.Unity.Editor;
using Firebase;
using Firebase.Extensions;

public class VersionCheck : MonoBehaviour {
    
    public GameObject versionUpdateDialog;
    public GameObject internetDialog;
    public UserLogin userLogin;
    bool isComplete;

    private void Start()
    {
        isComplete = false;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Error. Check internet connection!");
            internetDialog.SetActive(true);
        }
        else
        {
            HandleVersionCheck();
            // The read keeps running past ten seconds; if it completes later, NextStep hides the
            // internet dialog again.
            Invoke("CheckInternetConnectionPopup", 10);
        }
    }

    void CheckInternetConnectionPopup()
    {
        if(!isComplete && !versionUpdateDialog.activeSelf)
        {
            internetDialog.SetActive(true);
        }
    }

    public void ReLoadScene()
    {
        SceneManager.LoadScene("VersionCheck");
    }
    public void Open()
    {
        // Opens the store listing, then quits the app.
        Application.OpenURL("market://details?id=com.example.cricfun");
        Application.Quit();
    }

    void HandleVersionCheck()
    {
        // Set this before calling into the realtime database.
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://version-db.example/");

        // Get the root reference location of the database.
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.GetReference("Versions");

        // Do an asynchronous read of the entire database subtree
        reference.GetValueAsync().ContinueWithOnMainThread(task => {
            // ContinueWithOnMainThread runs this callback on the main thread, where the dialog and
            // scene calls below must happen.
            if (task.IsFaulted)
            {
                internetDialog.SetActive(true);
                Debug.Log("HandleVersionCheck.fault");
            }
            else if (task.IsCompleted)
            {
                Debug.Log("HandleVersionCheck.complete");
                VerifyVersion(task.Result);
            }
            else
            {
                Debug.Log("HandleVersionCheck.fault in else");
                internetDialog.SetActive(true);
            }
        });

    }

    void VerifyVersion(DataSnapshot versionSnapshot)
    {

        Debug.Log("Verifying Version");
        Debug.Log("myVersion: " + Application.version);
        Debug.Log("with " + versionSnapshot.GetRawJsonValue());

        // Both sides compare as decimal numbers: remote 1.3 against local "1.2" shows the update
        // dialog, while "1.10" parses as 1.1 and counts as older than 1.2.
        float latestVerison = JsonConvert.DeserializeObject<float>(versionSnapshot.Child("Android/currentVersion").GetRawJsonValue());
        if (latestVerison > float.Parse(Application.version, System.Globalization.CultureInfo.InvariantCulture))
        {
            versionUpdateDialog.SetActive(true);
            // With the update dialog active, the ten-second timer will not show the internet
            // dialog over it.
            internetDialog.SetActive(false);
        }
        else
        {
            NextStep();
        }

    }

    void NextStep()
    {
        Debug.Log("VersionCheck complete");
        // Setting isComplete stops the pending ten-second check from showing the internet dialog.
        isComplete = true;
        versionUpdateDialog.SetActive(false);
        internetDialog.SetActive(false);
        userLogin.SendLoginRequest();
        StartCoroutine(SceneSwitcher());
    }

    IEnumerator SceneSwitcher()
    {
        // The loop has no time limit, so the scene change waits as long as the flag stays false.
        while (!ScoreSubmitter.instance.isScoreRetrieved)
        {
            yield return null;
        }

        SceneManager.LoadScene("Activity");
    }

}

public class RootObject
{
    public int status { get; set; }
    public bool Message { get; set; }
}
