/*
 * Holds the validation and error messages shown to the user and the endpoint addresses that the
 * forms post to. The string constants are fixed at compile time, while username is a static field
 * that any script can read or overwrite.
 */
using UnityEngine;

public class ConstantStrings : MonoBehaviour
{
    /// <summary>
    /// Static and writable, so there is one value for the whole program rather than one per
    /// component instance.
    /// </summary>
    public static string username = string.Empty;
    public const string networkProblem = "network problem";
    public const string invalidEmail = "Enter valid email address";
    public const string invalidPwd = "Enter password min 4 characters";
    public const string invalidName = "Enter name";
    public const string invalidContact = "Enter contact number";
    public const string invalidCode = "Enter code";
    public const string certifyHCP = "Please certify as HCP";
    public const string APIlogin = "https://app-backend.example/api/v1/login";
    public const string APIregister = "https://app-backend.example/api/v1/signup";
    public const string APIreqPassword = "https://app-backend.example/api/v1/Changepassword";
    public const string APIsubmitEvaluations = "https://functions-backend.example/webApi/api/v1/InsertAnswer";

}
