/*
 * Loads quiz questions from the Firebase Realtime Database "Questions" node, keeps them split into
 * open and answered lists, and drives the question UI, the countdown and the scoring. Start does a
 * one-shot fetch that leads to Initialize, and a ValueChanged subscription reruns the same
 * populate, classify and display pass on every change, each time rebuilding the lists from the
 * latest snapshot. A flag switches every method between the all-questions lists and per-match
 * copies filled by GetQuestionFromMatchID. Answer state lives in PlayerPrefs under keys made of a
 * prefix plus matchID and questionID. Those keys mark questions answered, restore selections and
 * stop a score from being added twice. Update moves the current question to the answered list once
 * the shared world clock passes its end time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;
using Firebase.Extensions;
using Newtonsoft.Json;

using UnityEngine.UI;

using Firebase.Analytics;

/// <summary>
/// This class is to handle Questions
/// </summary>
public class QuestionsManager : MonoBehaviour
{

    #region Local Variables
    /// <summary>
    /// Singleton slot taken by the first instance in Awake; any later instance destroys its own
    /// GameObject.
    /// </summary>
    public static QuestionsManager _instance;


    private DatabaseReference dbRef;
    /// <summary>
    /// Latest copy of the whole Questions node, from the first fetch or the most recent change
    /// event; PopulateQuestions rebuilds the general lists from it.
    /// </summary>
    private DataSnapshot questionsSnapshot;
    /// <summary>
    /// Match from LiveDB whose teams and score the header shows; UpdateTeamScoreCard replaces it
    /// whenever a matchID lookup succeeds.
    /// </summary>
    MatchJson currentMatch = new MatchJson();
    /// <summary>
    /// Open questions: only those with status "posted" that are neither marked answered in
    /// PlayerPrefs nor past their end time.
    /// </summary>
    public List<Question> questions;
    /// <summary>
    /// Subset of questions for currentMatchID, used instead of questions whenever
    /// isMatchSpecificQuestion is true.
    /// </summary>
    public List<Question> questionsOfaMatch;
    /// <summary>
    /// Questions that were submitted or ran out of time, sorted by CheckAnsweredQuestions with the
    /// latest end time first.
    /// </summary>
    public List<Question> answeredQuestions;
    /// <summary>
    /// Subset of answeredQuestions for currentMatchID; GetQuestionFromMatchID clears and refills
    /// it, and PopulateQuestions does not touch it.
    /// </summary>
    public List<Question> answeredQuestionsOfaMatch;
    public GameplayQuestionsHandler gameplayQuestionsHandler;
    public GameplayHeader gameplayHeader;
    public GamePlayManager gameplayManager;

    /// <summary>
    /// Index into the active open list of the question on screen, or -1 when none; Update,
    /// SelectOption, SubmitQuestion and UpdateTeamScoreCard all index with it.
    /// </summary>
    int currentQuestion = -1;

    /// <summary>
    /// Chooses which pair of lists every method reads: false for all questions, true for the
    /// match-filtered lists.
    /// </summary>
    bool isMatchSpecificQuestion = false;
    /// <summary>
    /// Result of the last match lookup in UpdateTeamScoreCard; true makes it hide the header card.
    /// </summary>
    bool noMatchFound = true;
    /// <summary>
    /// Gates the countdown in Update so it does not run before the lists have been built from a
    /// snapshot.
    /// </summary>
    bool isInitialized = false;
    /// <summary>
    /// Set from outside this class; while true, GetQuestionFromMatchID leaves the answered view on
    /// screen instead of drawing the open question.
    /// </summary>
    public bool isAnsweredQuestionsTabOpen = false;
    /// <summary>
    /// Match whose questions are being shown; OnValueChangeRecieved reapplies the filter for it
    /// after each database change. Null means no filter has been requested yet.
    /// </summary>
    public string currentMatchID = null;

    /// <summary>
    /// Scratch copy that lets CheckAnsweredQuestions remove items from the real list while it
    /// iterates.
    /// </summary>
    List<Question> tempQuestionsList = new List<Question>();

    /// <summary>
    /// Position of the option last chosen with SelectOption; SubmitQuestion saves it so the
    /// highlight can be restored later.
    /// </summary>
    int finalSelectedOption;
    /// <summary>
    /// Index into the active answered list for the answered view; Next and Previous move it, and
    /// PostAnsweredQuestion reads it for the Prev/Next buttons and the header lookup.
    /// </summary>
    int currentAnsweredQuestion;

    /// <summary>
    /// Key of the option last chosen; SubmitQuestion saves it under the "correctOption" prefix, and
    /// CheckIfAnswerIsAvailableAndAddScore compares it with the server answer.
    /// </summary>
    string selectedOptionValue;

    #endregion

    #region Monobehaviour Methods
    private void Awake()
    {
        // Marks a fresh launch so ShowQuestionAfterLoading acts on a notification only once.
        Constants.isAppStart = true;
        // Keeps one instance; Destroy takes effect later in the frame, so the rest of Awake still
        // runs on a duplicate.
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        // Fresh lists so PopulateQuestions and Update start from empty collections rather than
        // null.
        questions = new List<Question>();
        questionsOfaMatch = new List<Question>();
        answeredQuestions = new List<Question>();
        currentMatch = new MatchJson();
        isMatchSpecificQuestion = false;
        isInitialized = false;
        currentMatchID = null;

    }

    void Start()
    {
        // Stays -1 until CheckPostedQuestions finds a posted question, so Update's countdown has
        // nothing to index before that.
        currentQuestion = -1;

        GetQuestionsFromLiveDB();
    }

    void OnDestroy()
    {
        // Removes the handler added in GetQuestionsFromLiveDB so the database no longer calls into
        // this destroyed object.
        FirebaseDatabase.GetInstance(Constants.firebaseURL)
           .GetReference("Questions").ValueChanged -= HandleQuestionsValueChanged;
    }
    #endregion

    #region Custom Methods

    /// <summary>
    ///Initial Call
    /// </summary>
    public void GetQuestionsFromLiveDB()
    {
        // One-shot read of the Questions node; ContinueWithOnMainThread runs the callback on
        // Unity's main thread, which StartCoroutine and the UI calls need.
        FirebaseDatabase.GetInstance(Constants.firebaseURL)
           .GetReference("Questions").GetValueAsync()
           .ContinueWithOnMainThread(task =>
           {
               // A failed read is only logged; the ValueChanged subscription below can still
               // deliver data.
               if (task.IsFaulted)
               {
                   Debug.LogError(task.Exception);

               }
               else if (task.IsCompleted)
               {
                   questionsSnapshot = task.Result;
                   // The snapshot is stored before the coroutine starts, so Initialize builds from
                   // it after its delay.
                   StartCoroutine(Initialize());
               }
           });

        // The Firebase SDK raises ValueChanged once with the current data and then on every
        // change, so HandleQuestionsValueChanged runs for the initial data too, not only for later
        // edits.
        FirebaseDatabase.GetInstance(Constants.firebaseURL)
           .GetReference("Questions").ValueChanged += HandleQuestionsValueChanged;



    }

    /// <summary>
    /// This is called when value changes
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void HandleQuestionsValueChanged(object sender, ValueChangedEventArgs args)
    {
        // On a listener error the current lists and UI are left as they were.
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }
        // Update's countdown is off while OnValueChangeRecieved rebuilds the lists, and on again
        // afterwards.
        isInitialized = false;
        questionsSnapshot = args.Snapshot;

        OnValueChangeRecieved();
        isInitialized = true;
    }

    /// <summary>
    /// Called in the very first call, this initializes all
    /// </summary>
    public IEnumerator Initialize()
    {
        // One-second delay before the first build.
        yield return new WaitForSeconds(1);
        currentAnsweredQuestion = 0;
        PopulateQuestions();
        CheckAnsweredQuestions();
        CheckPostedQuestions();
        // Each answered question is drawn in turn. Besides drawing, each call runs
        // CheckIfAnswerIsAvailable, which adds the score for a correct answer that has not been
        // scored yet. PostQuestion below then clears the view and draws the open question.
        if (!isMatchSpecificQuestion)
        {
            for (int i = 0; i < answeredQuestions.Count; i++)
            {
                PostAnsweredQuestion(i);
            }

        }
        else
        {
            for (int i = 0; i < answeredQuestionsOfaMatch.Count; i++)
            {
                PostAnsweredQuestion(i);
            }
        }
        // Leaves the open question, or the no-questions message, on screen before the countdown is
        // turned on.
        PostQuestion();
        isInitialized = true;
    }

    /// <summary>
    /// This is called everytime the  firebase value changes
    /// </summary>
    private void OnValueChangeRecieved()
    {
        // Same populate, classify and display pass as Initialize, followed by the match filter and
        // a silent score check.
        currentAnsweredQuestion = 0;
        PopulateQuestions();
        CheckAnsweredQuestions();
        CheckPostedQuestions();
        if (!isMatchSpecificQuestion)
        {
            for (int i = 0; i < answeredQuestions.Count; i++)
            {
                PostAnsweredQuestion(i);
            }
        }
        else
        {
            for (int i = 0; i < answeredQuestionsOfaMatch.Count; i++)
            {
                PostAnsweredQuestion(i);
            }
        }
        PostQuestion();
        // Reapplies the match filter to the freshly built general lists; GetQuestionFromMatchID
        // rebuilds questionsOfaMatch and answeredQuestionsOfaMatch from them.
        if (currentMatchID != null)
        {
            GetQuestionFromMatchID(currentMatchID);
        }
        // Scores any answered question whose saved choice now equals the server answer, without
        // redrawing; the ScoreSubmitted flag written by AddMatchScore keeps each question from
        // being scored twice.
        if (!isMatchSpecificQuestion)
        {
            for (int i = 0; i < answeredQuestions.Count; i++)
            {
                CheckIfAnswerIsAvailableAndAddScore(i);

            }
        }
        else
        {
            for (int i = 0; i < answeredQuestionsOfaMatch.Count; i++)
            {
                CheckIfAnswerIsAvailableAndAddScore(i);

            }

        }
        isInitialized = true;
    }

    /// <summary>
    ///  This populates the Questions from raw snapshot into the qustions list
    /// </summary>
    public void PopulateQuestions()
    {
        // Only the general lists are rebuilt here; the match lists are refreshed by
        // GetQuestionFromMatchID.
        questions.Clear();
        answeredQuestions.Clear();

        foreach (DataSnapshot childSnapshot in questionsSnapshot.Children)
        {
            Question tempQuestion = new Question();
            // Each field is read as raw JSON and deserialized as a string, so these values are
            // expected to be stored as JSON strings.
            tempQuestion.matchID = JsonConvert.DeserializeObject<string>(childSnapshot.Child("matchID").GetRawJsonValue());
            tempQuestion.questionID = JsonConvert.DeserializeObject<string>(childSnapshot.Child("questionID").GetRawJsonValue());
            tempQuestion.questionText = JsonConvert.DeserializeObject<string>(childSnapshot.Child("Text").GetRawJsonValue());
            tempQuestion.status = JsonConvert.DeserializeObject<string>(childSnapshot.Child("status").GetRawJsonValue());


            // duration is stored as a string: an empty string gives 0, otherwise the same JSON is
            // read again as a long, which is multiplied by 1000 below.
            string durationString = JsonConvert.DeserializeObject<string>(childSnapshot.Child("duration").GetRawJsonValue());
            if (durationString.Length > 0)
            {
                tempQuestion.duration = JsonConvert.DeserializeObject<long>(childSnapshot.Child("duration").GetRawJsonValue());
            }
            else
            {
                tempQuestion.duration = 0;
            }
            // Score follows the same rule: an empty string gives 0 points, otherwise the JSON is
            // read as an int.
            string scoreString = JsonConvert.DeserializeObject<string>(childSnapshot.Child("Score").GetRawJsonValue());
            if (scoreString.Length > 0)
            {
                tempQuestion.score = JsonConvert.DeserializeObject<int>(childSnapshot.Child("Score").GetRawJsonValue());
            }
            else
            {
                tempQuestion.score = 0;
            }

            tempQuestion.startTime = JsonConvert.DeserializeObject<string>(childSnapshot.Child("startTime").GetRawJsonValue());
            tempQuestion.correctOption = JsonConvert.DeserializeObject<string>(childSnapshot.Child("Answer").GetRawJsonValue());
            // Questions with any other status are dropped entirely, so questions only ever holds
            // posted ones.
            if (tempQuestion.status == "posted")
            {
                // A startTime of six characters or fewer is treated as unset: endTime is not
                // computed, and Update and CheckAnsweredQuestions skip the time check for it.
                // Example: startTime "5000000" with duration 30 gives endTime 5000000 + 30000 =
                // 5030000.
                if (tempQuestion.startTime != null && tempQuestion.startTime.Length > 6)
                {
                    tempQuestion.endTime = long.Parse(tempQuestion.startTime) + (tempQuestion.duration * 1000);

                }


                tempQuestion.options = new List<Option>();
                // Options are read from the child keyed by questionID, so a question's database
                // key must equal its questionID field. Each option keeps its key as optionIndex
                // and its value as text.
                foreach (DataSnapshot optionSnapShot in questionsSnapshot.Child(tempQuestion.questionID + "/Options").Children)
                {
                    Option tempOption = new Option();
                    tempOption.optionIndex = optionSnapShot.Key.ToString();
                    tempOption.optionText = optionSnapShot.Value.ToString();

                    tempQuestion.options.Add(tempOption);

                }
                // optionNumber is the option's position in the list. The UI, correctOptionIndex
                // and the "SelectedOption" pref use this number, while the server Answer and the
                // "correctOption" pref use the key.
                for (int i = 0; i < tempQuestion.options.Count; i++)
                {
                    tempQuestion.options[i].optionNumber = i;
                }
                // Only a non-empty Answer sets correctOptionIndex; otherwise this method leaves it
                // untouched, and CheckIfAnswerIsAvailable reads -1 as still waiting for a result.
                if (tempQuestion.correctOption != string.Empty)
                {
                    GetCorrectOptionIndex(tempQuestion);

                }
                // Restores the option submitted earlier; the stored value is a position and
                // indexes options directly. Key example: matchID "m1" and questionID "q7" give
                // "SelectedOptionm1q7".
                if (PlayerPrefs.HasKey("SelectedOption" + tempQuestion.matchID + string.Empty + tempQuestion.questionID))
                {
                    tempQuestion.options[PlayerPrefs.GetInt("SelectedOption" + tempQuestion.matchID + string.Empty + tempQuestion.questionID)].isSelected = true;
                }
                questions.Add(tempQuestion);
            }
        }


    }

    /// <summary>
    /// This assigns value which is the rull in to corresponed index
    /// </summary>
    /// <param name="question"></param>
    public void GetCorrectOptionIndex(Question question)
    {
        // Linear search for the option whose key equals the server answer; the first match wins,
        // and if none matches correctOptionIndex is not changed.
        for (int i = 0; i < question.options.Count; i++)
        {
            if (question.correctOption == question.options[i].optionIndex)
            {
                question.correctOptionIndex = i;
                break;
            }
        }
    }
    private void Update()
    {
        // The countdown only runs after a full build; the two branches below are the same except
        // for which open and answered lists they use.
        if (isInitialized)
        {
            ///Get CountDown
            if (!isMatchSpecificQuestion)
            {
                if (currentQuestion != -1 && questions.Count > 0)
                {
                    // Questions without a usable startTime show no countdown and never expire
                    // here.
                    if (questions[currentQuestion].startTime != null && questions[currentQuestion].startTime.Length > 6)
                    {
                        // Expired: the question is marked answered in PlayerPrefs with no
                        // selection saved, moved to the answered list, its highlight cleared, and
                        // the next posted question drawn.
                        if (TimeManager.instance.worldTime > questions[currentQuestion].endTime)
                        {
                            PlayerPrefs.SetInt(questions[currentQuestion].matchID + string.Empty + questions[currentQuestion].questionID, Constants.Answered);
                            PlayerPrefs.Save();
                            gameplayQuestionsHandler.PostTimeRemaining("00:00");
                            answeredQuestions.Add(questions[currentQuestion]);
                            // Removal shifts the indices, which is why CheckPostedQuestions picks
                            // currentQuestion again before PostQuestion draws.
                            questions.Remove(questions[currentQuestion]);
                            // Runs after the Add, so the last answered item is the question that
                            // just expired.
                            DisableAllSelections();
                            CheckPostedQuestions();
                            PostQuestion();
                            gameplayQuestionsHandler.pointsText.transform.parent.gameObject.SetActive(false);
                            gameplayQuestionsHandler.TimeText.transform.parent.gameObject.SetActive(false);
                            gameplayQuestionsHandler.answerResultText.transform.parent.gameObject.SetActive(false);
                        }
                        else
                        {
                            // Whole seconds left, by integer division: 12500 ms remaining shows
                            // "12 s".
                            gameplayQuestionsHandler.PostTimeRemaining((questions[currentQuestion].endTime - TimeManager.instance.worldTime) / 1000 + " s");
                        }
                    }
                }

            }
            else
            {
                // Same expiry and countdown steps for the match-filtered lists.
                if (currentQuestion != -1 && questionsOfaMatch.Count > 0)
                {
                    if (questionsOfaMatch[currentQuestion].startTime != null && questionsOfaMatch[currentQuestion].startTime.Length > 6)
                    {
                        if (TimeManager.instance.worldTime > questionsOfaMatch[currentQuestion].endTime)
                        {
                            PlayerPrefs.SetInt(questionsOfaMatch[currentQuestion].matchID + string.Empty + questionsOfaMatch[currentQuestion].questionID, Constants.Answered);
                            PlayerPrefs.Save();
                            gameplayQuestionsHandler.PostTimeRemaining("00:00");

                            answeredQuestionsOfaMatch.Add(questionsOfaMatch[currentQuestion]);
                            questionsOfaMatch.Remove(questionsOfaMatch[currentQuestion]);
                            DisableAllSelections();
                            CheckPostedQuestions();
                            PostQuestion();
                            gameplayQuestionsHandler.pointsText.transform.parent.gameObject.SetActive(false);
                            gameplayQuestionsHandler.TimeText.transform.parent.gameObject.SetActive(false);
                            gameplayQuestionsHandler.answerResultText.transform.parent.gameObject.SetActive(false);
                        }
                        else
                        {
                            gameplayQuestionsHandler.PostTimeRemaining((questionsOfaMatch[currentQuestion].endTime - TimeManager.instance.worldTime) / 1000 + " s");
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// This populates the posted questions
    /// </summary>
    public void CheckPostedQuestions()
    {
        // The dot is hidden first and shown again only if a posted question is found.
        gameplayQuestionsHandler.notificationIdentifier.SetActive(false);
        if (!isMatchSpecificQuestion)
        {
            // The open list holds posted items only, so a non-empty list gives index 0. An empty
            // list leaves currentQuestion as it was, and PostQuestion then sets it to -1.
            for (int i = 0; i < questions.Count; i++)
            {
                if (questions[i].status == "posted")
                {
                    currentQuestion = i;
                    gameplayQuestionsHandler.notificationIdentifier.SetActive(true);
                    break;
                }
                else
                {
                    currentQuestion = -1;

                }
            }
        }
        else
        {
            for (int i = 0; i < questionsOfaMatch.Count; i++)
            {
                if (questionsOfaMatch[i].status == "posted")
                {
                    currentQuestion = i;
                    gameplayQuestionsHandler.notificationIdentifier.SetActive(true);
                    break;
                }
                else
                {
                    currentQuestion = -1;
                }
            }
        }
        // The badge shows the size of the active open list.
        CountPostedQuestions();
    }
    /// <summary>
    /// This counts the total amount of questions posted
    /// </summary>
    public void CountPostedQuestions()
    {
        if (!isMatchSpecificQuestion)
        {
            gameplayQuestionsHandler.notificationCountText.text = "" + questions.Count;
        }
        else
        {
            gameplayQuestionsHandler.notificationCountText.text = "" + questionsOfaMatch.Count;
        }
    }
    /// <summary>
    /// Handles the Answered Questions
    /// </summary>
    public void CheckAnsweredQuestions()
    {
        // Iterates a copy because matching items are removed from the real list during the loop.
        tempQuestionsList.Clear();
        if (!isMatchSpecificQuestion)
        {
            for (int i = 0; i < questions.Count; i++)
            {
                tempQuestionsList.Add(questions[i]);
            }

            for (int i = 0; i < tempQuestionsList.Count; i++)
            {
                // A question moves to answered if PlayerPrefs marks it answered, by submit or by
                // expiry in Update, or if its end time has already passed on the world clock.
                if (PlayerPrefs.GetInt(tempQuestionsList[i].matchID + string.Empty + tempQuestionsList[i].questionID) == Constants.Answered)
                {
                    answeredQuestions.Add(tempQuestionsList[i]);
                    if (questions.Contains(tempQuestionsList[i]))
                    {
                        questions.Remove(tempQuestionsList[i]);
                    }

                }
                else
                {
                    if (tempQuestionsList[i].startTime != null && tempQuestionsList[i].startTime.Length > 6)
                    {
                        if (TimeManager.instance.worldTime > tempQuestionsList[i].endTime)
                        {
                            answeredQuestions.Add(tempQuestionsList[i]);
                            questions.Remove(tempQuestionsList[i]);
                        }
                    }
                }
            }
            // Latest end time first, so index 0 in the answered view is the most recent question.
            SortListDescending(answeredQuestions);
        }
        else
        {
            for (int i = 0; i < questionsOfaMatch.Count; i++)
            {
                tempQuestionsList.Add(questionsOfaMatch[i]);
            }

            for (int i = 0; i < tempQuestionsList.Count; i++)
            {
                if (PlayerPrefs.GetInt(tempQuestionsList[i].matchID + string.Empty + tempQuestionsList[i].questionID) == Constants.Answered)
                {
                    answeredQuestionsOfaMatch.Add(tempQuestionsList[i]);
                    if (questionsOfaMatch.Contains(tempQuestionsList[i]))
                    {
                        questionsOfaMatch.Remove(tempQuestionsList[i]);
                    }

                }
                else
                {
                    if (tempQuestionsList[i].startTime != null && tempQuestionsList[i].startTime.Length > 6)
                    {
                        if (TimeManager.instance.worldTime > tempQuestionsList[i].endTime)
                        {
                            answeredQuestionsOfaMatch.Add(tempQuestionsList[i]);
                            questionsOfaMatch.Remove(tempQuestionsList[i]);
                        }
                    }
                }
            }
            SortListDescending(answeredQuestionsOfaMatch);
        }
    }
    /// <summary>
    /// This is called when posted question is to be instantiated
    /// </summary>
    public void PostQuestion()
    {
        // Resets the answered-view position and hides the answered-only controls before drawing
        // the open question.
        currentAnsweredQuestion = 0;
        gameplayQuestionsHandler.ClearQuestion();

        gameplayQuestionsHandler.prevButton.SetActive(false);
        gameplayQuestionsHandler.nextButton.SetActive(false);
        gameplayQuestionsHandler.TimeText.transform.parent.gameObject.SetActive(false);
        gameplayQuestionsHandler.pointsText.transform.parent.gameObject.SetActive(false);
        gameplayQuestionsHandler.answerResultText.transform.parent.gameObject.SetActive(false);
        gameplayQuestionsHandler.EnableNoQuestionsAvailable(false);

        // Three outcomes: a question to draw; a non-empty list with no selected index; or an empty
        // list, which shows the no-questions message, hides the header card and sets
        // currentQuestion to -1.
        if (!isMatchSpecificQuestion)
        {
            if (questions.Count > 0)
            {
                if (currentQuestion != -1)
                {
                    gameplayQuestionsHandler.OnCurrentButtonPressed();
                    gameplayQuestionsHandler.PostQuestion(questions[currentQuestion].questionText);
                    for (int i = 0; i < questions[currentQuestion].options.Count; i++)
                    {
                        // The third argument is false here and true in PostAnsweredQuestion.
                        gameplayQuestionsHandler.PostOption(questions[currentQuestion].options[i].optionNumber,
                                                            questions[currentQuestion].options[i].optionText, false);
                    }
                    gameplayQuestionsHandler.PostPoints(questions[currentQuestion].score);
                    // false makes the header look up the match of the open question at
                    // currentQuestion.
                    UpdateTeamScoreCard(false);

                }
                else
                {
                    Debug.Log("No postable Question Found");

                }
            }
            else
            {
                gameplayQuestionsHandler.EnableNoQuestionsAvailable(true);
                gameplayHeader.TurnCardOff(true);
                currentQuestion = -1;
            }

        }
        else
        {
            if (questionsOfaMatch.Count > 0)
            {
                if (currentQuestion != -1)
                {
                    gameplayQuestionsHandler.OnCurrentButtonPressed();
                    gameplayQuestionsHandler.PostQuestion(questionsOfaMatch[currentQuestion].questionText);
                    for (int i = 0; i < questionsOfaMatch[currentQuestion].options.Count; i++)
                    {
                        gameplayQuestionsHandler.PostOption(questionsOfaMatch[currentQuestion].options[i].optionNumber,
                                                            questionsOfaMatch[currentQuestion].options[i].optionText, false);
                    }
                    gameplayQuestionsHandler.PostPoints(questionsOfaMatch[currentQuestion].score);
                    UpdateTeamScoreCard(false);
                }
                else
                {
                    gameplayHeader.TurnCardOff(true);
                }
            }
            else
            {
                gameplayQuestionsHandler.EnableNoQuestionsAvailable(true);
                gameplayHeader.TurnCardOff(true);
                currentQuestion = -1;
            }

        }

    }

    /// <summary>
    /// Overloaded PostQuestion method
    /// </summary>
    /// <param name="question"></param>
    public void PostQuestion(Question question)
    {
        // Draws the given question whatever the lists hold; UpdateTeamScoreCard below still looks
        // up the match from currentQuestion in the active list, not from this argument.
        currentAnsweredQuestion = 0;
        gameplayQuestionsHandler.ClearQuestion();

        gameplayQuestionsHandler.prevButton.SetActive(false);
        gameplayQuestionsHandler.nextButton.SetActive(false);
        gameplayQuestionsHandler.TimeText.transform.parent.gameObject.SetActive(false);
        gameplayQuestionsHandler.pointsText.transform.parent.gameObject.SetActive(false);
        gameplayQuestionsHandler.answerResultText.transform.parent.gameObject.SetActive(false);
        gameplayQuestionsHandler.EnableNoQuestionsAvailable(false);

        gameplayQuestionsHandler.OnCurrentButtonPressed();
        gameplayQuestionsHandler.PostQuestion(question.questionText);
        for (int i = 0; i < question.options.Count; i++)
        {
            gameplayQuestionsHandler.PostOption(question.options[i].optionNumber,
                                                question.options[i].optionText, false);
        }
        gameplayQuestionsHandler.PostPoints(question.score);
        UpdateTeamScoreCard(false);

    }

    /// <summary>
    /// This updates teams score card
    /// </summary>
    /// <param name="isFromAnsweredQuestion"></param>
    public void UpdateTeamScoreCard(bool isFromAnsweredQuestion)
    {
        // Scans LiveDB's matches for the one whose matchID equals the shown question's; the flag
        // picks the open question at currentQuestion or the answered one at
        // currentAnsweredQuestion. noMatchFound is set on each miss and cleared on the hit that
        // ends the loop; with no matches at all it keeps its previous value.
        for (int i = 0; i < LiveDB.instance.liveJson.matches.Count; i++)
        {
            if (!isFromAnsweredQuestion)
            {
                if (!isMatchSpecificQuestion)
                {
                    if (questions[currentQuestion].matchID == LiveDB.instance.liveJson.matches[i].matchID)
                    {
                        currentMatch = LiveDB.instance.liveJson.matches[i];
                        noMatchFound = false;
                        break;
                    }
                    else
                    {
                        noMatchFound = true;
                    }
                }
                else
                {
                    if (questionsOfaMatch[currentQuestion].matchID == LiveDB.instance.liveJson.matches[i].matchID)
                    {
                        currentMatch = LiveDB.instance.liveJson.matches[i];
                        noMatchFound = false;
                        break;
                    }
                    else
                    {
                        noMatchFound = true;
                    }
                }

            }
            else
            {
                if (!isMatchSpecificQuestion)
                {
                    if (answeredQuestions[currentAnsweredQuestion].matchID == LiveDB.instance.liveJson.matches[i].matchID)
                    {
                        currentMatch = LiveDB.instance.liveJson.matches[i];
                        noMatchFound = false;
                        break;
                    }
                    else
                    {
                        noMatchFound = true;
                    }
                }
                else
                {
                    if (answeredQuestionsOfaMatch[currentAnsweredQuestion].matchID == LiveDB.instance.liveJson.matches[i].matchID)
                    {
                        currentMatch = LiveDB.instance.liveJson.matches[i];
                        noMatchFound = false;
                        break;
                    }
                    else
                    {
                        noMatchFound = true;
                    }
                }

            }

        }
        if (!noMatchFound)
        {
            // Header shows both teams' names and flags from LiveDB plus the match date before the
            // score lines.
            gameplayHeader.TurnCardOff(false);
            gameplayHeader.UpdateTeamName(currentMatch.teams[0].name, currentMatch.teams[1].name);
            gameplayHeader.UpdateTeamFlags(LiveDB.instance.GetFlag(currentMatch.teams[0].teamID),
                                            LiveDB.instance.GetFlag(currentMatch.teams[1].teamID));
            gameplayHeader.dateTimeText.text = currentMatch.date;
            // Null wickets for the first team means no score yet, so all four score fields are
            // blanked.
            if (currentMatch.teams[0].wickets != null)
            {
                // The second team's line is shown only once the first innings looks finished:
                // wickets at Constants.maxWickets or more, or the whole-over part of overs plus
                // one reaching totalOvers. Example: overs "19.3" gives 19 + 1 = 20, which with
                // totalOvers 20 shows both lines.
                if (int.Parse(currentMatch.teams[0].wickets) >= Constants.maxWickets ||
                    int.Parse((currentMatch.teams[0].overs.Split('.'))[0]) + 1 >= currentMatch.totalOvers)
                {
                    gameplayHeader.UpdateTeamDetail(currentMatch.teams[0].runs + "/" + currentMatch.teams[0].wickets,
                                                    currentMatch.teams[0].overs + string.Empty,
                                                    currentMatch.teams[1].runs + "/" + currentMatch.teams[1].wickets,
                                                    currentMatch.teams[1].overs + string.Empty);
                }
                else
                {
                    gameplayHeader.UpdateTeamDetail(currentMatch.teams[0].runs + "/" + currentMatch.teams[0].wickets,
                                                currentMatch.teams[0].overs + string.Empty,
                                                "",
                                                "");
                }
            }
            else
            {
                gameplayHeader.UpdateTeamDetail("",
                                                "",
                                                "",
                                                "");

            }

        }
        else
        {
            gameplayHeader.TurnCardOff(true);
        }
    }
    /// <summary>
    /// This is called when option is selected
    /// </summary>
    /// <param name="index"></param>
    public void SelectOption(int index)
    {
        // Marks one option selected and clears the rest, then keeps both its position and its key
        // for SubmitQuestion; nothing is saved to PlayerPrefs until submit.
        if (!isMatchSpecificQuestion)
        {
            if (questions.Count > 0)
            {
                questions[currentQuestion].options[index].isSelected = true;
                gameplayQuestionsHandler.SelectOption(index, false);
                for (int i = 0; i < questions[currentQuestion].options.Count; i++)
                {
                    if (index != i)
                    {
                        questions[currentQuestion].options[i].isSelected = false;
                    }
                }
                finalSelectedOption = index;
                selectedOptionValue = questions[currentQuestion].options[index].optionIndex;
            }
        }
        else
        {
            if (questionsOfaMatch.Count > 0)
            {
                questionsOfaMatch[currentQuestion].options[index].isSelected = true;
                gameplayQuestionsHandler.SelectOption(index, false);
                for (int i = 0; i < questionsOfaMatch[currentQuestion].options.Count; i++)
                {
                    if (index != i)
                    {
                        questionsOfaMatch[currentQuestion].options[i].isSelected = false;
                    }
                }
                finalSelectedOption = index;
                selectedOptionValue = questionsOfaMatch[currentQuestion].options[index].optionIndex;
            }
        }
    }

    /// <summary>
    /// This makes sure that the previous question shows done when time is over
    /// </summary>
    public void DisableAllSelections()
    {
        // Clears the highlights on the last item of the active answered list, so the caller must
        // have just appended the question and the list must not be empty.
        if (!isMatchSpecificQuestion)
        {
            for (int i = 0; i < answeredQuestions[answeredQuestions.Count - 1].options.Count; i++)
            {
                answeredQuestions[answeredQuestions.Count - 1].options[i].isSelected = false;
            }
        }
        else
        {
            for (int i = 0; i < answeredQuestionsOfaMatch[answeredQuestionsOfaMatch.Count - 1].options.Count; i++)
            {
                answeredQuestionsOfaMatch[answeredQuestionsOfaMatch.Count - 1].options[i].isSelected = false;
            }
        }
    }
    /// <summary>
    /// This is called when the submit button is pressed
    /// </summary>
    public void SubmitQuestion()
    {
        // Saves three PlayerPrefs values for the current question: the answered flag, the chosen
        // position, and the chosen key under the "correctOption" prefix. It then logs an analytics
        // event, and the refresh moves the question to the answered list and draws the next open
        // one.
        if (!isMatchSpecificQuestion)
        {
            if (questions.Count > 0)
            {
                PlayerPrefs.SetInt(questions[currentQuestion].matchID + string.Empty + questions[currentQuestion].questionID, Constants.Answered);
                PlayerPrefs.SetInt("SelectedOption" + questions[currentQuestion].matchID + string.Empty + questions[currentQuestion].questionID, finalSelectedOption);
                PlayerPrefs.SetString("correctOption" + questions[currentQuestion].matchID + string.Empty + questions[currentQuestion].questionID, selectedOptionValue);
                PlayerPrefs.Save();
                FirebaseAnalytics.LogEvent(Constants.questionsSubmited, questions[currentQuestion].matchID, questions[currentQuestion].questionID);

                CheckAnsweredQuestions();
                CheckPostedQuestions();
                PostQuestion();
                gameplayQuestionsHandler.submitButton.SetActive(false);
            }
        }
        else
        {

            if (questionsOfaMatch.Count > 0)
            {
                PlayerPrefs.SetInt(questionsOfaMatch[currentQuestion].matchID + string.Empty + questionsOfaMatch[currentQuestion].questionID, Constants.Answered);
                PlayerPrefs.SetInt("SelectedOption" + questionsOfaMatch[currentQuestion].matchID + string.Empty + questionsOfaMatch[currentQuestion].questionID, finalSelectedOption);
                PlayerPrefs.SetString("correctOption" + questionsOfaMatch[currentQuestion].matchID + string.Empty + questionsOfaMatch[currentQuestion].questionID, selectedOptionValue);
                PlayerPrefs.Save();
                FirebaseAnalytics.LogEvent(Constants.questionsSubmited, questionsOfaMatch[currentQuestion].matchID, questionsOfaMatch[currentQuestion].questionID);

                CheckAnsweredQuestions();
                CheckPostedQuestions();
                PostQuestion();
                gameplayQuestionsHandler.submitButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// This method posts the answered question 
    /// </summary>
    /// <param name="questionIndex"></param>
    public void PostAnsweredQuestion(int questionIndex)
    {
        // Switches the current-tab button to its second sprite while an answered question is
        // drawn.
        gameplayQuestionsHandler.currentButton.GetComponent<Image>().sprite = gameplayQuestionsHandler.currentButtonStates[1];

        gameplayQuestionsHandler.ClearQuestion();
        gameplayQuestionsHandler.TimeText.transform.parent.gameObject.SetActive(false);
        gameplayQuestionsHandler.pointsText.transform.parent.gameObject.SetActive(false);
        gameplayQuestionsHandler.answerResultText.transform.parent.gameObject.SetActive(false);
        gameplayQuestionsHandler.EnableNoQuestionsAvailable(false);
        // Prev/Next follow currentAnsweredQuestion while the content comes from questionIndex; the
        // two are equal when called from Next, Previous and ShowQuestionAfterRecievingToken.
        if (!isMatchSpecificQuestion)
        {
            if (answeredQuestions.Count > 0)
            {
                if (currentAnsweredQuestion > 0)
                {
                    gameplayQuestionsHandler.prevButton.SetActive(true);
                }

                if (currentAnsweredQuestion < answeredQuestions.Count - 1)
                {
                    gameplayQuestionsHandler.nextButton.SetActive(true);
                }
                gameplayQuestionsHandler.PostQuestion(answeredQuestions[questionIndex].questionText);
                for (int i = 0; i < answeredQuestions[questionIndex].options.Count; i++)
                {
                    gameplayQuestionsHandler.PostOption(answeredQuestions[questionIndex].options[i].optionNumber, answeredQuestions[questionIndex].options[i].optionText, true);
                }
                // Highlights the option saved on submit, if any; questions that only expired have
                // none.
                if (PlayerPrefs.HasKey("SelectedOption" + answeredQuestions[questionIndex].matchID + string.Empty + answeredQuestions[questionIndex].questionID))
                {
                    gameplayQuestionsHandler.SelectOption(PlayerPrefs.GetInt("SelectedOption" + answeredQuestions[questionIndex].matchID + string.Empty + answeredQuestions[questionIndex].questionID), true);
                }
                gameplayQuestionsHandler.PostPoints(answeredQuestions[questionIndex].score);
                gameplayQuestionsHandler.TimeText.transform.parent.gameObject.SetActive(false);
                // true makes the header use the answered question at currentAnsweredQuestion.
                UpdateTeamScoreCard(true);
                // Shows right, wrong or waiting for the drawn question, and may add its score.
                CheckIfAnswerIsAvailable(questionIndex);
            }
            else
            {
                gameplayQuestionsHandler.EnableNoQuestionsAvailable(true);
            }
        }
        else
        {
            if (answeredQuestionsOfaMatch.Count > 0)
            {
                if (currentAnsweredQuestion > 0)
                {
                    gameplayQuestionsHandler.prevButton.SetActive(true);
                }

                if (currentAnsweredQuestion < answeredQuestionsOfaMatch.Count - 1)
                {
                    gameplayQuestionsHandler.nextButton.SetActive(true);
                }
                gameplayQuestionsHandler.PostQuestion(answeredQuestionsOfaMatch[questionIndex].questionText);
                for (int i = 0; i < answeredQuestionsOfaMatch[questionIndex].options.Count; i++)
                {
                    gameplayQuestionsHandler.PostOption(answeredQuestionsOfaMatch[questionIndex].options[i].optionNumber, answeredQuestionsOfaMatch[questionIndex].options[i].optionText, true);
                }
                if (PlayerPrefs.HasKey("SelectedOption" + answeredQuestionsOfaMatch[questionIndex].matchID + string.Empty + answeredQuestionsOfaMatch[questionIndex].questionID))
                {
                    gameplayQuestionsHandler.SelectOption(PlayerPrefs.GetInt("SelectedOption" + answeredQuestionsOfaMatch[questionIndex].matchID + string.Empty + answeredQuestionsOfaMatch[questionIndex].questionID), true);
                }
                gameplayQuestionsHandler.PostPoints(answeredQuestionsOfaMatch[questionIndex].score);
                gameplayQuestionsHandler.TimeText.transform.parent.gameObject.SetActive(false);
                UpdateTeamScoreCard(true);
                CheckIfAnswerIsAvailable(questionIndex);
            }
            else
            {
                gameplayQuestionsHandler.EnableNoQuestionsAvailable(true);
            }

        }

    }
    /// <summary>
    /// This method is called when next button is pressed in answered page
    /// </summary>
    public void NextAnsweredQuestion()
    {
        // Steps forward, clamps to the last index and hides Next at the end. Example: with three
        // answered questions at index 1 the index becomes 2, which equals Count - 1, so Next hides
        // and the index stays 2.
        gameplayQuestionsHandler.prevButton.SetActive(true);
        currentAnsweredQuestion++;
        if (!isMatchSpecificQuestion)
        {
            if (currentAnsweredQuestion >= answeredQuestions.Count - 1)
            {
                gameplayQuestionsHandler.nextButton.SetActive(false);
                currentAnsweredQuestion = answeredQuestions.Count - 1;
            }
        }
        else
        {
            if (currentAnsweredQuestion >= answeredQuestionsOfaMatch.Count - 1)
            {
                gameplayQuestionsHandler.nextButton.SetActive(false);
                currentAnsweredQuestion = answeredQuestionsOfaMatch.Count - 1 ;
            }

        }
        PostAnsweredQuestion(currentAnsweredQuestion);
    }


    /// <summary>
    /// This method is called when prev button is pressed
    /// </summary>
    public void PreviousAnsweredQuestion()
    {
        // Steps back, clamps at 0 and hides Prev at the start.
        gameplayQuestionsHandler.nextButton.SetActive(true);
        currentAnsweredQuestion--;
        if (currentAnsweredQuestion <= 0)
        {
            gameplayQuestionsHandler.prevButton.SetActive(false);
            currentAnsweredQuestion = 0;
        }
        PostAnsweredQuestion(currentAnsweredQuestion);



    }

    /// <summary>
    /// This is to check is the answer from ofifcial server is available
    /// </summary>
    /// <param name="currentAnsweredQuestion"></param>
    public void CheckIfAnswerIsAvailable(int currentAnsweredQuestion)
    {
        // The parameter hides the field of the same name, so the index passed in is used
        // throughout. With no server answer yet, meaning correctOptionIndex is -1, the result
        // shows waiting.
        if (!isMatchSpecificQuestion)
        {
            if (answeredQuestions[currentAnsweredQuestion].correctOptionIndex != -1)
            {
                // Walks the options in order: each unselected option before the selected one posts
                // not-answered with the correct answer shown. Reaching the selected option ends
                // the loop, either marking it correct and adding the score once, or showing the
                // correct and chosen options. If nothing is selected, not-answered is the last
                // result posted.
                for (int i = 0; i < answeredQuestions[currentAnsweredQuestion].options.Count; i++)
                {
                    if (answeredQuestions[currentAnsweredQuestion].options[i].isSelected)
                    {
                        if (answeredQuestions[currentAnsweredQuestion].correctOptionIndex == answeredQuestions[currentAnsweredQuestion].options[i].optionNumber)
                        {
                            gameplayQuestionsHandler.HandleIfAnswerIsCorrect(answeredQuestions[currentAnsweredQuestion].options[i].optionNumber);
                            // The ScoreSubmitted key, set by AddMatchScore, keeps a question's
                            // points from being added more than once across views and app
                            // restarts.
                            if (PlayerPrefs.GetInt("ScoreSubmitted" + answeredQuestions[currentAnsweredQuestion].matchID + string.Empty + answeredQuestions[currentAnsweredQuestion].questionID) != Constants.Answered)
                            {
                                AddMatchScore(answeredQuestions[currentAnsweredQuestion].matchID, answeredQuestions[currentAnsweredQuestion]);
                            }
                            else
                            {
                                Debug.Log("Score already Added");
                            }

                        }
                        else
                        {

                            gameplayQuestionsHandler.HandleCorrectOptionOfAnsweredQuestions(answeredQuestions[currentAnsweredQuestion].correctOptionIndex,
                                                                                            answeredQuestions[currentAnsweredQuestion].options[i].optionNumber);

                        }
                        break;
                    }
                    else
                    {
                        gameplayQuestionsHandler.PostAnswerResult(Constants.notAnwered);
                        gameplayQuestionsHandler.ShowCorrectAnswer(answeredQuestions[currentAnsweredQuestion].correctOptionIndex);
                    }
                }

            }
            else
            {
                gameplayQuestionsHandler.PostAnswerResult(Constants.waitingForResult);
            }

        }
        else
        {
            if (answeredQuestionsOfaMatch[currentAnsweredQuestion].correctOptionIndex != -1)
            {
                for (int i = 0; i < answeredQuestionsOfaMatch[currentAnsweredQuestion].options.Count; i++)
                {
                    if (answeredQuestionsOfaMatch[currentAnsweredQuestion].options[i].isSelected)
                    {
                        if (answeredQuestionsOfaMatch[currentAnsweredQuestion].correctOptionIndex == answeredQuestionsOfaMatch[currentAnsweredQuestion].options[i].optionNumber)
                        {
                            gameplayQuestionsHandler.HandleIfAnswerIsCorrect(answeredQuestionsOfaMatch[currentAnsweredQuestion].options[i].optionNumber);
                            if (PlayerPrefs.GetInt("ScoreSubmitted" + answeredQuestionsOfaMatch[currentAnsweredQuestion].matchID + string.Empty + answeredQuestionsOfaMatch[currentAnsweredQuestion].questionID) != Constants.Answered)
                            {
                                AddMatchScore(answeredQuestionsOfaMatch[currentAnsweredQuestion].matchID, answeredQuestionsOfaMatch[currentAnsweredQuestion]);
                            }
                            else
                            {
                                Debug.Log("Score already Added");
                            }

                        }
                        else
                        {

                            gameplayQuestionsHandler.HandleCorrectOptionOfAnsweredQuestions(answeredQuestionsOfaMatch[currentAnsweredQuestion].correctOptionIndex,
                                                                                            answeredQuestionsOfaMatch[currentAnsweredQuestion].options[i].optionNumber);

                        }
                        break;
                    }
                    else
                    {
                        gameplayQuestionsHandler.PostAnswerResult(Constants.notAnwered);
                        gameplayQuestionsHandler.ShowCorrectAnswer(answeredQuestionsOfaMatch[currentAnsweredQuestion].correctOptionIndex);
                    }
                }

            }
            else
            {
                gameplayQuestionsHandler.PostAnswerResult(Constants.waitingForResult);
            }

        }

    }

    /// <summary>
    /// Scores without touching the UI by comparing the server answer key with the key saved on
    /// submit under "correctOption"; the same ScoreSubmitted flag blocks a second addition.
    /// </summary>
    private void CheckIfAnswerIsAvailableAndAddScore(int questionIndex)
    {
        if (!isMatchSpecificQuestion)
        {
            if (answeredQuestions[questionIndex].correctOptionIndex != -1)
                if (answeredQuestions[questionIndex].correctOption == PlayerPrefs.GetString("correctOption" + answeredQuestions[questionIndex].matchID + string.Empty + answeredQuestions[questionIndex].questionID))
                {
                    {
                        if (PlayerPrefs.GetInt("ScoreSubmitted" + answeredQuestions[questionIndex].matchID + string.Empty + answeredQuestions[questionIndex].questionID) != Constants.Answered)
                        {
                            AddMatchScore(answeredQuestions[questionIndex].matchID, answeredQuestions[questionIndex]);
                        }
                        else
                        {
                            Debug.Log("Score already Added");
                        }

                    }
                }
        }
        else
        {

            if (answeredQuestionsOfaMatch[questionIndex].correctOptionIndex != -1)
                if (answeredQuestionsOfaMatch[questionIndex].correctOption == PlayerPrefs.GetString("correctOption" + answeredQuestionsOfaMatch[questionIndex].matchID + string.Empty + answeredQuestionsOfaMatch[questionIndex].questionID))
                {

                    if (PlayerPrefs.GetInt("ScoreSubmitted" + answeredQuestionsOfaMatch[questionIndex].matchID + string.Empty + answeredQuestionsOfaMatch[questionIndex].questionID) != Constants.Answered)
                    {
                        AddMatchScore(answeredQuestionsOfaMatch[questionIndex].matchID, answeredQuestionsOfaMatch[questionIndex]);
                    }
                    else
                    {
                        Debug.Log("Score already Added");
                    }


                }
        }
    }




    /// <summary>
    /// This is to handle the score of the match submitted by user
    /// </summary>
    /// <param name="matchID"></param>
    /// <param name="question"></param>
    public void AddMatchScore(string matchID, Question question)
    {
        // Adds the question's points to the match total kept by ScoreSubmitter: a stored 40 and a
        // 10-point question submit 50. The gameplay score view refreshes only when it is active in
        // the hierarchy.
        int tempScore = ScoreSubmitter.instance.GetScore(matchID);
        tempScore += question.score;
        ScoreSubmitter.instance.SubmitScore(matchID, tempScore);
        if (gameplayManager.gameObject.activeInHierarchy)
        {
            gameplayManager.UpdateScore();
        }
        // Written after the score is submitted, this is the flag both answer checks read to avoid
        // scoring again.
        PlayerPrefs.SetInt("ScoreSubmitted" + question.matchID + string.Empty + question.questionID, Constants.Answered);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// This method populates the lists of questions and answered list from the match id of particular match page
    /// </summary>
    /// <param name="matchID"></param>
    public void GetQuestionFromMatchID(string matchID)
    {
        // Constants.matchIDforQuestion selects the unfiltered view; any other ID builds match
        // lists from the general ones.
        if (matchID == Constants.matchIDforQuestion)
        {
            isMatchSpecificQuestion = false;
            CheckAnsweredQuestions();
            CheckPostedQuestions();
            PostQuestion();
        }
        else
        {
            // currentMatchID is kept so OnValueChangeRecieved can reapply this filter after each
            // database change.
            isMatchSpecificQuestion = true;
            currentMatchID = matchID;
            questionsOfaMatch.Clear();
            answeredQuestionsOfaMatch.Clear();

            for (int i = 0; i < questions.Count; i++)
            {
                if (matchID == questions[i].matchID)
                {
                    questionsOfaMatch.Add(questions[i]);
                }
            }

            for (int i = 0; i < answeredQuestions.Count; i++)
            {
                if (matchID == answeredQuestions[i].matchID)
                {
                    answeredQuestionsOfaMatch.Add(answeredQuestions[i]);
                }
            }
            // The flag is already set, so these run on the match lists, catching questions that
            // expired since the general lists were classified.
            CheckAnsweredQuestions();
            CheckPostedQuestions();
            // While the answered tab is showing, the open question is not drawn over it.
            if (!isAnsweredQuestionsTabOpen)
            {
                PostQuestion();
            }
        }

    }


    /// <summary>
    /// Shows the question named by a received notification once the app has started
    /// </summary>
    public void ShowQuestionAfterLoading()
    {
        // Acts only when a notification token has arrived and its type is the question type, and
        // only on the first call after launch; clearing both flags stops it from repeating.
        if (FireBaseNotificationController._instance && FireBaseNotificationController._instance.isTokenRecieved)
        {
            if (Constants.isAppStart && FireBaseNotificationController._instance.firebaseNotificationToken.type == Constants.firebaseQuestionType)
            {
                ShowQuestionAfterRecievingToken(FireBaseNotificationController._instance.firebaseNotificationToken.data);
                FireBaseNotificationController._instance.isTokenRecieved = false;
                Constants.isAppStart = false;
            }
        }
    }
    /// <summary>
    /// Looks up the notified questionID first among the general open questions, then among the
    /// general answered ones, and opens the questions panel on the matching tab. answerFound starts
    /// false, so the first search always runs.
    /// </summary>
    public void ShowQuestionAfterRecievingToken(string questionsID)
    {
        bool answerFound = false;
        if (!answerFound)
        {
            for (int i = 0; i < questions.Count; i++)
            {
                if (questions[i].questionID == questionsID)
                {
                    answerFound = true;
                    CheckAnsweredQuestions();
                    currentQuestion = i;
                    CountPostedQuestions();
                    PostQuestion();
                    gameplayQuestionsHandler.mainQuestionsPanel.SetActive(true);
                    gameplayQuestionsHandler.OnCurrentButtonPressed();
                    break;
                }
            }
        }
        if (!answerFound)
        {
            for (int i = 0; i < answeredQuestions.Count; i++)
            {
                if (answeredQuestions[i].questionID == questionsID)
                {
                    Debug.Log("************ found in answers");
                    currentAnsweredQuestion = i;
                    PostAnsweredQuestion(currentAnsweredQuestion);
                    gameplayQuestionsHandler.mainQuestionsPanel.SetActive(true);
                    gameplayQuestionsHandler.OnAnsweredButtonPressed();
                    break;
                }
            }
        }
    }

    public void CheckQuestionsForNotification()
    {
        // Shows the notification dot whenever an open question is selected.
        if (currentQuestion != -1)
        {
            gameplayQuestionsHandler.notificationIdentifier.SetActive(true);
        }
        else
        {
            gameplayQuestionsHandler.notificationIdentifier.SetActive(false);
        }
    }

    /// <summary>
    /// Shows Next when the active answered list has at least two items.
    /// </summary>
    public void SetNextButtonTrue()
    {
        if (!isMatchSpecificQuestion)
        {
            if (answeredQuestions.Count > 1)
            {
                gameplayQuestionsHandler.nextButton.SetActive(true);
            }
        }
        else
        {
            if (answeredQuestionsOfaMatch.Count > 1)
            {
                gameplayQuestionsHandler.nextButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Orders by endTime, latest first, by negating the comparison: end times 10, 30, 20 become 30,
    /// 20, 10.
    /// </summary>
    public void SortListDescending(List<Question> tempList)
    {
        tempList.Sort(delegate (Question a, Question b)
        {
            return (-1 * a.endTime.CompareTo(b.endTime));
        });
    }

    /// <summary>
    /// Orders by endTime, earliest first: end times 10, 30, 20 become 10, 20, 30.
    /// </summary>
    public void SortListAscending(List<Question> tempList)
    {
        tempList.Sort(delegate (Question a, Question b)
        {
            return (a.endTime.CompareTo(b.endTime));
        });
    }
    #endregion

    #region call from button
    /// <summary>
    /// Logs which screen opened the questions menu: the main menu when the gameplay object is
    /// inactive, otherwise match play plus an event carrying the current match ID.
    /// </summary>
    public void OnOpenQuestionsMenu()
    {
        if (!gameplayManager.gameObject.activeSelf)
        {
            FirebaseAnalytics.LogEvent("MainMenu", "QuestionsMenu", Constants.GetUniqueID());
        }
        else
        {
            FirebaseAnalytics.LogEvent("MatchPlay", "QuestionsMenu", Constants.GetUniqueID());

            FirebaseAnalytics.LogEvent("MatchPlay:QuestionClick", gameplayManager.matchState.matchID, Constants.GetUniqueID());
        }
    }
    #endregion


}
