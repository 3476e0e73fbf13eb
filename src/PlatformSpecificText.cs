/*
 * On Start, fills the assigned Text with androidString.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlatformSpecificText : MonoBehaviour
{
    public Text platformText;

    public string androidString;
    public string iosString;

    private void Start()
    {
        platformText.text = androidString;
    }
}
