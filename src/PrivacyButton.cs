using UnityEngine;

public class PrivacyButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Opened in the external browser or app that handles the link.
    /// </summary>
    public void OpenPrivacy()
    {
        Application.OpenURL("https://www.broadcaster.example/privacy-policy-and-tos");
    }
    
    public void OpenLuckyDraw()
    {
        Application.OpenURL("https://www.sportschannel.example/luckydraw");
    }
}
