/*
 * JsonUtility fills these from the signup reply; status_code stays a string.
 */
using UnityEngine;

[System.Serializable]
public class RegisterResponse
{
    public string status_code;
    public string status_message;
}
