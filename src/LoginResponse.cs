/*
 * JsonUtility fills these from the login reply; status_code stays a string.
 */
using UnityEngine;

[System.Serializable]
public class LoginResponse
{
    public string status_code;
    public string status_message;
}
