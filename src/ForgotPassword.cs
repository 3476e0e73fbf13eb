/*
 * Collects an email address, checks its shape, posts it as JSON to the password-change endpoint,
 * and then shows either a check-email panel or an error line. StartFPProcess is the entry point
 * and starts the FPProcess coroutine, which locks the inputs and shows a loading indicator while
 * it waits for the reply and reads it into FPResponse. ReturnToLogin, which the Escape key also
 * calls, clears the field and hands control back to the login object by swapping which object is
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using UnityEngine.Networking;
using System;

public class ForgotPassword : MonoBehaviour
{
    public Login login;
    public GameObject checkEmail;
    public GameObject loading;

    public InputField emailField;
    public Button requestButton;
    public Button loginButton;
    public Text logText;

    private FPResponse fpResponse;
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ReturnToLogin();
        }
    }
    public void ReturnToLogin()
    {
        emailField.text = string.Empty;
        checkEmail.SetActive(false);
        logText.gameObject.SetActive(false);
        login.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
    public void StartFPProcess()
    {
        // The split is made at every '@', so "a@b@c" gives three parts and is rejected, and "@b"
        // or "a@" leave an empty part and are rejected too.
        string[] emailParts = emailField.text.Split('@');
        if (emailParts.Length == 2)
        {
            string first = emailParts[0];
            string second = emailParts[1];
            if (first.Length >= 1 && second.Length >= 1)
            {
                StartCoroutine(FPProcess());
            }
            else
            {
                LogText(ConstantStrings.invalidEmail);
            }
        }
        else
        {
            LogText(ConstantStrings.invalidEmail);
        }
    }
    IEnumerator FPProcess()
    {
        SetButtonState(false);
        loading.SetActive(true);
        logText.gameObject.SetActive(false);
        FPRequest fpRequest = new FPRequest();
        fpRequest.Email = emailField.text;
        string jsonString = JsonUtility.ToJson(fpRequest);
        Debug.Log(jsonString);
        // Waits one frame so the disabled inputs and the loading indicator appear before the
        // request starts.
        yield return null;

        using UnityWebRequest request = new UnityWebRequest(ConstantStrings.APIreqPassword, "POST");
        byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonString);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.Send();
        Debug.Log("Response: " + request.downloadHandler.text);
        Debug.Log("ResponseCode: " + request.responseCode);
        // A fresh response is kept if the body is not valid JSON or parses to null, which leaves
        // status_code null and sends the code to the network-problem branch.
        fpResponse = new FPResponse();
        try { fpResponse = JsonUtility.FromJson<FPResponse>(request.downloadHandler.text) ?? fpResponse; }
        catch (ArgumentException) { }
        // Code 0 means no HTTP response arrived, and a body with no status (such as an empty error
        // page) is no answer either, so both are checked before the body's own status.
        if (request.responseCode == 0 || fpResponse.status_code == null)
        {
            LogText(ConstantStrings.networkProblem);
        }
        else if (fpResponse.status_code == "200")
        {
            Debug.Log("FP successful");
            checkEmail.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("FP failed");
            LogText(fpResponse.status_message);
        }
        // Reached after the network-problem and failure branches, so the user can correct the
        // address and retry.
        SetButtonState(true);
        loading.SetActive(false);
    }
    private void SetButtonState(bool interactable)
    {
        requestButton.interactable = interactable;
        loginButton.interactable = interactable;
        emailField.interactable = interactable;
    }
    private void LogText(string textToLog)
    {
        logText.gameObject.SetActive(true);
        logText.text = "* " + textToLog;
    }
}
/// <summary>
/// JsonUtility serializes public fields by their names, so this field name becomes the JSON key of
/// the request.
/// </summary>
class FPRequest
{
    public string Email;
}
[Serializable]
public class FPResponse
{
    /// <summary>
    /// Read from the reply's JSON keys of the same names, and a key that is absent leaves its field
    /// null.
    /// </summary>
    public string status_code;
    public string status_message;
}
