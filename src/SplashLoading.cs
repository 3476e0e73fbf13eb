using UnityEngine;

/// <summary>
/// The loading screen of the match list.
/// </summary>
public class SplashLoading : MonoBehaviour
{
    /// <summary>
    /// Set once the matches have arrived; the screen then hides itself.
    /// </summary>
    public bool autoDisable;
    /// <summary>
    /// Seconds it stays after that, so the questions (filled a second after they arrive) are in
    /// place before a pushed question is opened.
    /// </summary>
    public float hideDelay = 2f;

    void Update()
    {
        if (autoDisable)
        {
            hideDelay -= Time.deltaTime;
            if (hideDelay <= 0)
            {
                gameObject.SetActive(false);
                QuestionsManager._instance.ShowQuestionAfterLoading();
            }
        }
    }
}
