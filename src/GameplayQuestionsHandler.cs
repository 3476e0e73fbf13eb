/*
 * Drives the question panel's UI: text for the question, points, remaining time and answer result,
 * plus a list of option objects spawned from a prefab. Callers post a question and its options,
 * mark a selection, then reveal the correct answer, and ClearQuestion destroys the spawned options
 * before the next question. Two tab buttons switch between current and answered questions, tell
 * the questions manager which tab is open, and set a flag that stops the timer from replacing a
 * shown result while the answered tab is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public class GameplayQuestionsHandler : MonoBehaviour
{
    public GameObject mainQuestionsPanel;
    public GameObject questionBG;
    public GameObject noQuestionsAvailable;
    public Text questionText;
    public Text pointsText;
    public Text TimeText;
    public Text answerResultText;
    public Transform optionsParent;
    public GameObject optionPrefab;
    public Sprite optionBarNormal;//normal bar
    public Sprite optionCheck;//check sprite
    public GameObject prevButton;
    public GameObject nextButton;
    public GameObject submitButton;
    public Button currentButton;
    public Button answeredButton;
    public List<GameObject> options = new List<GameObject>();
    public Sprite[] currentButtonStates;
    public Sprite[] answeredButtonStates;

    public GameObject notificationIdentifier;
    public Text notificationCountText;

    /// <summary>
    /// Set only by the two tab buttons; while true, PostTimeRemaining leaves the timer and result
    /// text as they are.
    /// </summary>
    bool isAnsweredButtonPressed = false;

    public void PostQuestion(string tempQuestionText)
    {
        questionText.text = tempQuestionText;
    }

    public void PostPoints(int points)
    {
        // The points label is shown through its parent, which ClearQuestion never hides; it only
        // empties the text.
        pointsText.transform.parent.gameObject.SetActive(true);
        pointsText.text = points.ToString();
    }

    public void PostTimeRemaining(string timeRemaining)
    {
        if (!isAnsweredButtonPressed)
        {
            // The reverse of PostAnswerResult: hides the result text and shows the timer's parent.
            answerResultText.gameObject.SetActive(false);
            TimeText.transform.parent.gameObject.SetActive(true);
            TimeText.text = timeRemaining;
        }
    }

    public void PostAnswerResult(string result)
    {
        TimeText.transform.parent.gameObject.SetActive(false);
        answerResultText.gameObject.SetActive(true);
        answerResultText.text = result;
    }

    public void PostOption(int optionNumber, string optionDetails, bool isAnsweredQuestion)
    {
        // Each option's place in the options list follows call order, and SelectOption and the
        // answer methods take that list position, so the third PostOption call is index 2.
        GameObject tempOption = Instantiate(optionPrefab, optionsParent);
        tempOption.GetComponent<GameplayQuestionOptionsHandler>().PostOption(optionNumber, optionDetails);
        if (isAnsweredQuestion)
        {
            // Options of an answered question get their button turned off, so they cannot be
            // pressed again.
            tempOption.GetComponent<GameplayQuestionOptionsHandler>().DisableOption();
        }
        options.Add(tempOption);
    }

    public void ClearQuestion()
    {
        questionText.text = string.Empty;
        pointsText.text = string.Empty;
        TimeText.text = string.Empty;

        // Destroy takes effect later in the frame, while Clear empties the list at once so the
        // next PostOption starts again at index 0.
        for (int i = 0; i < options.Count; i++)
            Destroy(options[i]);

        options.Clear();
    }

    public void SelectOption(int index, bool isAnsweredQuestion)
    {
        // The chosen option gets the check bar sprite and every other option is reset to the
        // normal bar, empty box on and check box off; the chosen option's boxes are left unchanged
        // here.
        options[index].GetComponent<GameplayQuestionOptionsHandler>().optionBar.sprite = optionCheck;
        for (int i = 0; i < options.Count; i++)
        {
            if (index != i)
            {
                options[i].GetComponent<GameplayQuestionOptionsHandler>().optionBar.sprite = optionBarNormal;
                options[i].GetComponent<GameplayQuestionOptionsHandler>().emptyBox.SetActive(true);
                options[i].GetComponent<GameplayQuestionOptionsHandler>().checkedBox.SetActive(false);
            }
        }
        // The submit button appears only for questions not yet answered.
        if (!isAnsweredQuestion)
        {
            submitButton.SetActive(true);
        }
    }

    public void HandleIfAnswerIsCorrect(int correctAnswer)
    {
        // The correct option gets both the check bar and the check box before the result reads
        // Correct.
        options[correctAnswer].GetComponent<GameplayQuestionOptionsHandler>().optionBar.sprite = optionCheck;
        ShowCorrectAnswer(correctAnswer);
        PostAnswerResult("Correct");
    }

    public void HandleCorrectOptionOfAnsweredQuestions(int correctAnswerIndex, int answeredQuestionIndex)
    {
        // The user's earlier pick gets the check bar while the check box goes to the correct
        // option; the result always reads Incorrect, even when both indices are equal.
        options[answeredQuestionIndex].GetComponent<GameplayQuestionOptionsHandler>().optionBar.sprite = optionCheck;
        ShowCorrectAnswer(correctAnswerIndex);
        PostAnswerResult("Incorrect");
    }

    public void ShowCorrectAnswer(int correctAnswerIndex)
    {
        options[correctAnswerIndex].GetComponent<GameplayQuestionOptionsHandler>().emptyBox.SetActive(false);
        options[correctAnswerIndex].GetComponent<GameplayQuestionOptionsHandler>().checkedBox.SetActive(true);
    }

    public void OnAnsweredButtonPressed()
    {
        // Logs which tab was opened to Firebase Analytics, with the value from
        // Constants.GetUniqueID as the parameter.
        FirebaseAnalytics.LogEvent("QuestionsMenu", "SecondTab", Constants.GetUniqueID());
        QuestionsManager._instance.isAnsweredQuestionsTabOpen = true;
        isAnsweredButtonPressed = true;
        // Index 0 of each state array goes to the pressed tab and index 1 to the other one.
        currentButton.GetComponent<Image>().sprite = currentButtonStates[1];
        answeredButton.GetComponent<Image>().sprite = answeredButtonStates[0];
    }

    public void OnCurrentButtonPressed()
    {
        FirebaseAnalytics.LogEvent("QuestionsMenu", "FirstTab", Constants.GetUniqueID());
        QuestionsManager._instance.isAnsweredQuestionsTabOpen = false;
        isAnsweredButtonPressed = false;
        currentButton.GetComponent<Image>().sprite = currentButtonStates[0];
        answeredButton.GetComponent<Image>().sprite = answeredButtonStates[1];
    }

    public void TurnAnsweredQuestionsTabOff()
    {
        // Unlike OnCurrentButtonPressed, this leaves the local flag and tab sprites unchanged, so
        // timer updates stay blocked if the answered tab was pressed.
        QuestionsManager._instance.isAnsweredQuestionsTabOpen = false;
    }

    public void EnableNoQuestionsAvailable(bool enable)
    {
        // Shows either the question background or the no-questions notice, never both.
        questionBG.SetActive(!enable);
        noQuestionsAvailable.SetActive(enable);
    }
}
