/*
 * Runs the sign-up panel: StartRegister checks every field at once, gathering each failure into
 * one list in logText, and either shows the error panel or starts RegisterRoutine. The routine
 * locks the inputs, posts the fields as JSON and reads the status from the reply body. On success
 * it hands back to the Login panel with a green confirmation; any other outcome shows a message
 * here and unlocks the form. Enabling or disabling the panel clears all inputs and the certify
 * toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Register : MonoBehaviour {

    public Login login;
    public GameObject loading;
    public InputField nameField, emailField, mobileField, pwdField, codeField;
    public Toggle certifyToggle;
    public Button closeButton, registerButton;
    public GameObject instructions;
    public Text logText;
    public GameObject errorPanel;

    /// <summary>
    /// Set by LogText and read after StartRegister has run every check, choosing between the error
    /// panel and the request.
    /// </summary>
    bool isAnyError = false;


    RegisterResponse registerResponse;

    private void OnEnable()
    {
        ClearFields();
        instructions.SetActive(true);
    }

    private void OnDisable()
    {
        ClearFields();
        instructions.SetActive(false);
    }
    // Update is called once per frame
    void Update () {
        
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape goes back to the login panel, which fires OnDisable here and clears this
            // form.
            ReturnToLogin();
        }
	}

    void ClearFields()
    {
        nameField.text = string.Empty;
        emailField.text = string.Empty;
        mobileField.text = string.Empty;
        pwdField.text = string.Empty;
        codeField.text = string.Empty;
        certifyToggle.isOn = false;
    }

    public void ReturnToLogin()
    {
        login.gameObject.SetActive(true);
        login.logText.gameObject.SetActive(false);
        logText.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public void StartRegister()
    {

        // Emptied first so LogText starts a fresh list instead of appending to the previous
        // attempt's messages.
        logText.text = string.Empty;
        isAnyError = false;

        // Checks do not stop at the first failure: an empty name plus a three-character password
        // yields two lines, the name message and then the password message, each prefixed with an
        // asterisk.
        if (nameField.text.Length < 1)
        {
            LogText(ConstantStrings.invalidName);
        }
        string[] splitEmail = new string[0];
        // An empty email gets its own check; otherwise the login rule applies, exactly two
        // non-empty parts around a single '@'.
        if (emailField.text.Length < 1)
        {
            LogText(ConstantStrings.invalidEmail);
        }
        else
        {
            splitEmail = emailField.text.Split(new string[] { "@" }, System.StringSplitOptions.None);
            if (splitEmail.Length != 2)
            {
                LogText(ConstantStrings.invalidEmail);                
            }
            else if (splitEmail.Length == 2 && (splitEmail[0].Length < 1 || splitEmail[1].Length < 1))
            {                
                LogText(ConstantStrings.invalidEmail);
            }
        }
        if (pwdField.text.Length < 4)
        {
            LogText(ConstantStrings.invalidPwd);
        }
        // The mobile number is sent but never checked here, while the certify toggle and the code
        // field are both required.
        if (!certifyToggle.isOn)
        {
            LogText(ConstantStrings.certifyHCP);
            
        }
        if (codeField.text.Length < 1)
        {
            LogText(ConstantStrings.invalidCode);
        }

        if (isAnyError)
        {
            errorPanel.SetActive(true);
        }
        else
        {
            StartCoroutine(RegisterRoutine());
        }
    }

    IEnumerator RegisterRoutine()
    {
        SetButtonState(false);
        loading.SetActive(true);
        // The register button is hidden as well as disabled until the reply arrives; the final
        // steps bring it back on every branch.
        registerButton.gameObject.SetActive(false);
        logText.gameObject.SetActive(false);

        RegisterRequest regReq = new RegisterRequest();
        regReq.Name = nameField.text;
        regReq.Mobile = mobileField.text;
        regReq.Email = emailField.text;
        regReq.Password = pwdField.text;
        // JsonUtility names the JSON keys after these public fields, Event_Code included.
        regReq.Event_Code = codeField.text;

        string jsonString = JsonUtility.ToJson(regReq);

        yield return null;

        using UnityEngine.Networking.UnityWebRequest request = new UnityEngine.Networking.UnityWebRequest("https://auth-service.example/api/v1/signup", "POST");

        byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonString);
        request.uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();

        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.Send();

        Debug.Log("Response: " + request.downloadHandler.text);
        Debug.Log("ResponseCode: " + request.responseCode);

        // The blank response is kept when the body is not valid JSON or parses to null, so
        // status_code reads null and the network message shows.
        registerResponse = new RegisterResponse();
        try { registerResponse = JsonUtility.FromJson<RegisterResponse>(request.downloadHandler.text) ?? registerResponse; }
        catch (System.ArgumentException) { }

        // A body with no status, such as an empty error page, counts as no answer.
        if (request.responseCode == 0 || registerResponse.status_code == null)
        {
            // logText is empty at this point, because StartRegister cleared it and only reached
            // this routine with no errors, so the message appears as a single line.
            LogText(ConstantStrings.networkProblem);
        }
        else if (registerResponse.status_code == "200")
        {
            Debug.Log("Register successful");
            // The handover waits on a short Invoke, so the remaining steps below, which unlock the
            // form and restore the button, run first.
            Invoke("OnAccountSuccessfullyCreated", 0.01f);
        }
        else
        {
            Debug.Log("Register failed");
            LogText(registerResponse.status_message);
        }

        SetButtonState(true);
        loading.SetActive(false);
        registerButton.gameObject.SetActive(true);

    }

    void OnAccountSuccessfullyCreated()
    {
        login.gameObject.SetActive(true);
        // Green overrides the red used for errors; Login sets red again when its next attempt
        // starts.
        login.logText.color = Color.green;
        login.logText.text = "Registration successful";
        login.logText.gameObject.SetActive(true);
        // Deactivating fires OnDisable, which clears this form for the next visit.
        gameObject.SetActive(false);
    }

    private void SetButtonState(bool interactable)
    {
        nameField.interactable = interactable;
        emailField.interactable = interactable;
        mobileField.interactable = interactable;
        pwdField.interactable = interactable;
        codeField.interactable = interactable;
        certifyToggle.interactable = interactable;
        // The close button is left out, so it stays usable while a request runs.
        registerButton.interactable = interactable;
    }

    private void LogText(string textToLog)
    {
        logText.gameObject.SetActive(true);
        if(logText.text == string.Empty)
        {
            logText.text = string.Format("* {0}", textToLog);
        }
        else
        {
            // Later messages go on a new line, building the full list of failed checks.
            logText.text = string.Format("{0}\n* {1}", logText.text, textToLog);
        }
        
        // Every call counts as an error, including the network and server messages logged by
        // RegisterRoutine.
        isAnyError = true;        
    }
}

class RegisterRequest
{
    public string Name;
    public string Mobile;
    public string Email;
    public string Password;
    public string Event_Code;
}
