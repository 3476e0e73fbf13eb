/*
 * A single answer option in the question panel: PostOption stores its option number and text, and
 * SelectOption passes that number to the questions manager, then plays sound 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayQuestionOptionsHandler : MonoBehaviour
{
    int optionNumber;
    public GameObject emptyBox;
    public GameObject checkedBox;
    public Image optionBar;
    public Text optionDetailsText;
    public void PostOption(int tempAnswerNumber, string optionDetails)
    {
        optionNumber = tempAnswerNumber;
        optionDetailsText.text = optionDetails;
    }

    public void SelectOption()
    {
        QuestionsManager._instance.SelectOption(optionNumber);
        // Unity's object truth test skips the sound when no sound manager instance exists.
        if (SoundManager.instance)
        {
            SoundManager.instance.PlaySound(0);
        }
    }

    public void DisableOption()
    {
        GetComponent<Button>().enabled = false;
    }

}
