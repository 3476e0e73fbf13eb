/*
 * Drives the login screen: Start either signs in again with credentials saved in PlayerPrefs or
 * shows the form, and StartLogin sends what the user typed. Both paths run LoginRoutine, which
 * checks the email and password shape locally, posts them as JSON, then loads the main scene or
 * shows the server message. A successful login saves the credentials for the next Start, and a
 * refused one deletes them. Register and ForgotPassword hand over to other panels, and hiding this
 * object clears the fields through OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using Newtonsoft.Json;

public class Login : MonoBehaviour {

    public GameObject signUp;
    public GameObject forgotPassword;
    public GameObject loading;
    public InputField emailField, pwdField;
    public Button loginButton, registerButton, forgotPasswordButton;
    public GameObject loginForm, autoLogin;
    public Text logText;

    /// <summary>
    /// Replaced on every server attempt with the parsed reply, or with a blank one whose null
    /// status_code marks an unreadable body.
    /// </summary>
    public LoginResponse loginResponse;

	// Use this for initialization
	void Start () {

        // A saved username is written only after a successful login, so its presence selects the
        // silent re-login path.
        if (PlayerPrefs.HasKey("username"))
        {
            autoLogin.SetActive(true);
            loginForm.SetActive(false);
            LoginRequest req = new LoginRequest();
            req.Email = PlayerPrefs.GetString("username");
            req.Password = PlayerPrefs.GetString("password");
            StartCoroutine(LoginRoutine(req));
        }
        else
        {
            autoLogin.SetActive(false);
            loginForm.SetActive(true);
        }
		
	}
	
	// Update is called once per frame
	void Update () {
		
        if(Input.GetKeyDown(KeyCode.Escape))
        {
        }
	}

    private void OnDisable()
    {
        // Register and ForgotPassword deactivate this object, so typed credentials are wiped
        // whenever another panel takes over.
        ClearFields();
    }

    public void StartLogin()
    {
        // Inputs stay locked until the last step of LoginRoutine, which re-enables them on every
        // branch.
        SetButtonState(false);
        Debug.Log("StartLogin");
        LoginRequest req = new LoginRequest();
        req.Email = emailField.text;
        req.Password = pwdField.text;
        StartCoroutine(LoginRoutine(req));        
    }

    public void Register()
    {
        logText.gameObject.SetActive(false);
        signUp.SetActive(true);
        gameObject.SetActive(false);
    }

    public void ForgotPassword()
    {
        logText.gameObject.SetActive(false);
        forgotPassword.SetActive(true);
        gameObject.SetActive(false);
    }

    private void SetButtonState(bool interactable)
    {
        emailField.interactable = interactable;
        pwdField.interactable = interactable;
        loginButton.interactable = interactable;
        registerButton.interactable = interactable;
        forgotPasswordButton.interactable = interactable;
    }

    private void ClearFields()
    {
        emailField.text = string.Empty;
        pwdField.text = string.Empty;
    }

    IEnumerator LoginRoutine(LoginRequest loginReq)
    {
        logText.gameObject.SetActive(false);
        // Red is set on each attempt because the registration panel turns this text green for its
        // success message.
        logText.color = Color.red;        

        string jsonString = JsonUtility.ToJson(loginReq);

        yield return null;

        // The email must split on '@' into exactly two non-empty parts: "a@b" passes, while
        // "a@b@c" gives three parts and "@b" has an empty first part.
        string[] splitEmail = loginReq.Email.Split(new string[] { "@" }, System.StringSplitOptions.None);
        if (splitEmail.Length == 2)
        {
            if (splitEmail[0].Length >= 1 && splitEmail[1].Length >= 1)
            {
                // Passwords need at least four characters, so "abc" is rejected before any request
                // is made.
                if (loginReq.Password.Length >= 4)
                {
                    
                    loading.SetActive(true);
                    using UnityEngine.Networking.UnityWebRequest request = new UnityEngine.Networking.UnityWebRequest("https://auth-service.example/api/v1/login", "POST");

                    byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonString);
                    request.uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(bodyRaw);
                    request.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();

                    request.SetRequestHeader("Content-Type", "application/json");

                    yield return request.Send();                   
                    Debug.Log("Response: " + request.downloadHandler.text);
                    Debug.Log("ResponseCode: " + request.responseCode);

                    // The blank response is kept if the body is not valid JSON or parses to null,
                    // which leaves status_code null and shows the network message.
                    loginResponse = new LoginResponse();
                    try { loginResponse = JsonUtility.FromJson<LoginResponse>(request.downloadHandler.text) ?? loginResponse; }
                    catch (System.ArgumentException) { }

                    // A body with no status, such as an empty error page, counts as no answer.
                    if (request.responseCode == 0 || loginResponse.status_code == null)
                    {
                        LogText(ConstantStrings.networkProblem);
                    }
                    else if (loginResponse.status_code == "200")
                    {
                        // Success is decided by status_code in the body, not by the HTTP code;
                        // storing the pair lets Start sign in again on the next launch.
                        Debug.Log("LogIn successful");
                        ConstantStrings.username = loginReq.Email;
                        PlayerPrefs.SetString("username", loginReq.Email);
                        PlayerPrefs.SetString("password", loginReq.Password);
                        SceneManager.LoadScene("main");
                    }
                    else
                    {
                        Debug.Log("LogIn failed");
                        // Removing the saved pair makes the next Start show the form instead of
                        // retrying credentials the server refused.
                        PlayerPrefs.DeleteKey("username");
                        PlayerPrefs.DeleteKey("password");
                        LogText(loginResponse.status_message);
                    }
                    // These steps run even after LoadScene, since the scene change completes at a
                    // later frame; on failure they return the view to an empty form.
                    ClearFields();
                    loading.SetActive(false);
                    autoLogin.SetActive(false);
                    loginForm.SetActive(true);
                }
                else
                {
                    LogText(ConstantStrings.invalidPwd);
                    // Only a short password clears the fields; email errors leave the typed text
                    // in place.
                    ClearFields();
                }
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

        SetButtonState(true);
    }

    private void LogText(string textToLog)
    {
        logText.gameObject.SetActive(true);
        // Each message replaces the previous one rather than adding to it.
        logText.text = "* " + textToLog;
    }

}

class LoginRequest
{
    public string Email;
    public string Password;
}
