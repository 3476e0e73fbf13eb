/*
 * Drives the screen for one live cricket match: AssignState opens a match from the LiveDB feed and
 * the local ball database, TakeJsonUpdate refreshes it from later feeds, and OnBackButtonPress
 * leaves it. Both entry points find the match by ID, refresh the header and copy commentary into
 * matchState.allBalls. They then show the final result for a completed match, or else lay out
 * recent-ball rows and a prediction row. allBalls is one flat array of six slots per over for two
 * innings, and a given innings, over and ball is found through GetBallIndex. The running score is
 * read from and written to ScoreSubmitter, while UpdateScore moves the footer through the sorted
 * prize list. AssignState has to run before TakeJsonUpdate or UpdateScore, because it builds
 * allBalls and sets jsonMatch.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayManager : MonoBehaviour {

    /// <summary>
    /// Set by the most recent Awake; other scripts reach the screen through it.
    /// </summary>
    public static GamePlayManager instance;

	public GameObject mainMenu;
    public GameplayHeader gamePlayHeader;
    public GameplayCommentry commentrySection;
    public GameplayFooter scoreFooter;
    public GameplayMatchResults gameplayMatchResults;
    public GameObject[] sections;

    /// <summary>
    /// Rows for bowled and upcoming balls. HandleRowsAndSections fills entries 0 and 1 with the
    /// last ball and the one after it, and entries from 3 onward with the balls after the
    /// prediction slot. Null entries are skipped but still advance the ball index.
    /// </summary>
    public PredResultRow[] genRows;
    
    /// <summary>
    /// Only entry 0 is read; it shows the ball two slots after the last bowled one.
    /// </summary>
    public PredictionRow[] predictionRows;
    public GameObject predictionPanel;
    public GameObject predictionBG;
    public GameObject loading;
    
    [SerializeField]
    public MatchState matchState;

    /// <summary>
    /// The feed entry for matchState.matchID, replaced on every AssignState and TakeJsonUpdate;
    /// most display methods read it.
    /// </summary>
    MatchJson jsonMatch;

    public GameObject tutorialObject;

    /// <summary>
    /// allCheckObjs are the overlays that a back press closes before it leaves the screen.
    /// </summary>
    public GameObject[] allCheckObjs, allPopUps;
    /// <summary>
    /// Set while overlays are being closed in OnBackButtonPress and cleared before its early
    /// return, so it is false between presses.
    /// </summary>
    bool check;

    public ScoreSubmitter scoreSubmit;

    /// <summary>
    /// Index into allBalls of the last ball whose points were submitted, or -1 for none;
    /// AssignState loads it from PlayerPrefs under "CountedBall" plus the match ID.
    /// </summary>
    int tempCurrentBallIndex = -1;

    /// <summary>
    /// Flushes the score, then either closes any open overlays and stays, or, if none was open,
    /// returns to the main menu and moves question state off this match. The score flush and the
    /// clearing of currMatchID run on every press, including a press that only closes overlays.
    /// </summary>
    public void OnBackButtonPress()
    {
        #region Score SUbmitter

        // Submits only when ScoreSubmitter is tracking this screen's match and the local score
        // exceeds the one GetDbScore reports; an equal or lower local score is not sent.
        if (ScoreSubmitter.instance.currMatchID == this.matchState.matchID && ScoreSubmitter.instance.localSaveScore > ScoreSubmitter.instance.GetDbScore(this.matchState.matchID))
        {

            ScoreSubmitter.instance.ForceSubmitScore(this.matchState.matchID,ScoreSubmitter.instance.localSaveScore);
        }

        ScoreSubmitter.instance.currMatchID = null;

        #endregion
        Debug.Log("GAMEPLAY MANAGER");
        SoundManager.instance.PlaySound(0);

        // Every active overlay is hidden in one press, not only the topmost one.
        for (int i = 0; i < allCheckObjs.Length; i++)
        {
            if (allCheckObjs[i].activeInHierarchy)
            {
                allCheckObjs[i].SetActive(false);
                check = true;
            }
        }

        if (check)
        {
            Debug.Log("return");
            check = false;
            return;
        }

        Debug.Log("GAMEPLAY MANAGER B");

        // Reached only when no overlay was open.
        mainMenu.SetActive(true);
        gameObject.SetActive(false);

        #region Question Handler

            // Question state moves off this match to the ID held in Constants.matchIDforQuestion.
            QuestionsManager._instance.currentMatchID = null;
            QuestionsManager._instance.GetQuestionFromMatchID(Constants.matchIDforQuestion);

        #endregion
    }

    /// <summary>
    /// Creates an empty MatchState; AssignState fills it each time a match opens.
    /// </summary>
    void Awake()
    {
        instance = this;
        matchState = new MatchState();
    }

    /// <summary>
    /// Opens the match with the given ID. The steps run in a fixed order: find the feed entry,
    /// build the empty ball array, restore saved picks from the local database, overlay live
    /// commentary, score unrecorded balls, pick the next prize, then draw the commentary and either
    /// the results or the rows. Each step reads what the step before it wrote, so reordering them
    /// changes which outcome or score wins.
    /// </summary>
    public void AssignState(string matchID)
    {
        Debug.Log("AssignState " + PlayerPrefs.GetInt("tutorialTaken"));

        // The tutorial shows once. The stored value 2 marks it as seen, and it is written before
        // the tutorial is shown, so later opens skip it.
        if (PlayerPrefs.GetInt("tutorialTaken") != 2)
        {
            PlayerPrefs.SetInt("tutorialTaken", 2);
            Debug.Log("AssignState true");
            tutorialObject.SetActive(true);

        }

        

        LiveJson liveJson = LiveDB.instance.liveJson;
        matchState.matchID = matchID;
        // -1 when this match has never had a ball counted, so the first eligible ball gets
        // submitted.
        tempCurrentBallIndex = PlayerPrefs.GetInt("CountedBall" + matchID, -1);

        #region Score Submitter
        // localSaveScore and currMatchID are what OnBackButtonPress later compares and flushes.
        ScoreSubmitter.instance.localSaveScore = ScoreSubmitter.instance.GetScore(matchState.matchID);
        ScoreSubmitter.instance.currMatchID = matchState.matchID;
        Debug.Log("ScoreSubmitter.instance.localSaveScore: " + ScoreSubmitter.instance.localSaveScore);
        #endregion

        Debug.Log("Finding match with ID: "+ matchID);
        bool foundMatch = false;

        // The loop does not stop at a hit, so if IDs are duplicated the last matching entry in the
        // list is used.
        for (int i = 0; i < liveJson.matches.Count; i++)
        {
            if(matchState.matchID == liveJson.matches[i].matchID)
            {
                jsonMatch = liveJson.matches[i];
                foundMatch = true;
            }
        }

        matchState.bettingBallDifference = 3;

        //when match is null
        if (!foundMatch)
        {
            Debug.LogError("No match found! moving back");
            // Leaves through the back path before allBalls is rebuilt, so none of the later steps
            // run.
            OnBackButtonPress();
            return;
        }

        UpdateHeader();
        matchState.totalOvers = jsonMatch.totalOvers;
        // Two innings of totalOvers overs with six slots each: 20 overs gives 240 slots, and slot
        // 120 is innings 2, over 1, ball 1. The initializer computes what GetBallIndex inverts.
        // For slot 7 it gives innings 7/120+1 = 1, ball 7%6+1 = 2 and over 7/6+1 = 2.
        matchState.allBalls = new BallDetail[jsonMatch.totalOvers * 12];

        for (int i = 0; i < matchState.allBalls.Length; i++)
        {
            matchState.allBalls[i] = new BallDetail
            {
                innings = i / (jsonMatch.totalOvers * 6) + 1,
                ballNo = i % 6 + 1,
                overNo = (i - ((i / (jsonMatch.totalOvers * 6) + 1) - 1) * (jsonMatch.totalOvers * 6))/6 + 1,
                matchID = jsonMatch.matchID,
                commentry = string.Empty,
                outcome = string.Empty,
                pointsEarned = 0,
                userSelection = string.Empty
            };
        }

        matchState.isMatchingResults = false;
        matchState.isBetting = false;
        //LOCAL DATABASE HANDLE
        foreach (DS.BallEntryDB rec in DS.DataServiceHandler.instance.ballEntriesInDB)
        {
            Debug.Log("Restoring ball row from DB");
            // Only records for this match are applied; each one sets the saved pick and outcome
            // and blanks the commentary text. Because this runs before the commentary loop, live
            // scores overwrite saved outcomes while the restored picks stay in place for the
            // points calculation.
            if (rec.matchID == matchState.matchID)
            {
                this.SaveToMatchState(rec);
            }
        }
      
        foreach (Commentary commentary in jsonMatch.commentary)
        {
            UpdateCommentaryInMatchState(commentary);
        }

        matchState.lastInnings = jsonMatch.lastInnings;
        matchState.lastOver = jsonMatch.lastOver;
        matchState.lastBall = jsonMatch.lastBall;

        // The recorded position is used next: balls after it whose outcome is already known add
        // points.
        matchState.recordedInning = matchState.lastInnings;
        matchState.recordedOver = matchState.lastOver;
        matchState.recordedBall = matchState.lastBall;

        //Sorting the prizes
        jsonMatch.prizes.Sort((Prize x, Prize y) => { return x.pointsRequired.CompareTo(y.pointsRequired); });
        matchState.score = ScoreSubmitter.instance.GetScore(matchState.matchID);
        // Walks every slot and adds points for balls of the recorded innings that come after the
        // recorded over and ball. Both pick and outcome must be exactly one character long, so
        // empty placeholders are skipped. Each ball that is scored is also written back to the
        // database.
        foreach (BallDetail ball in matchState.allBalls)
        {
            if (ball.innings == matchState.recordedInning)
            {
                if (ball.overNo > matchState.recordedOver || (ball.overNo == matchState.recordedOver && ball.ballNo > matchState.recordedBall))
                {
                    if (ball.userSelection != null && ball.outcome != null && ball.userSelection.Length == 1 && ball.outcome.Length == 1)
                    {
                        matchState.score += Constants.CalculatePoints(ball.userSelection, ball.outcome);
                        DS.DataServiceHandler.instance.UpdateBallEntry(ball);
                    }
                }
            }
        }

        // Relies on the ascending sort of prizes: nextPrizeIndex ends up as the count of prizes
        // already reached. With thresholds 50, 100 and 200 and a score of 120 it becomes 2, so the
        // footer targets 200. At a score of 200 or more it equals Count and the footer is hidden.
        matchState.nextPrizeIndex = 0;
        for (int i = 0; i < jsonMatch.prizes.Count; i++)
        {
            if(jsonMatch.prizes[i].pointsRequired <= matchState.score)
            {
                matchState.nextPrizeIndex = i+1;
            }
        }


        if(matchState.nextPrizeIndex < jsonMatch.prizes.Count)
        {
            Debug.Log("Updating Prize: " + matchState.nextPrizeIndex + ": "+jsonMatch.prizes[matchState.nextPrizeIndex].pointsRequired);
            scoreFooter.UpdateScores(matchState.score, jsonMatch.prizes[matchState.nextPrizeIndex].pointsRequired, jsonMatch.prizes[matchState.nextPrizeIndex].prizeName);
            scoreFooter.UpdatePrize(jsonMatch.prizes[matchState.nextPrizeIndex].imageURL);
            scoreFooter.gameObject.SetActive(true);
        }
        else
        {  
            scoreFooter.gameObject.SetActive(false);
        }

        UpdateCommentary();

        // Only the exact status "completed" switches to the results panel; any other status shows
        // the prediction rows.
        if (jsonMatch.status == "completed")
        {
            UpdateMatchResults();
        }
        else
        {
            HandleRowsAndSections();
        }

        #region Question Handler

        QuestionsManager._instance.GetQuestionFromMatchID(matchID);

        #endregion

    }


    /// <summary>
    /// Copies one commentary entry into its slot. The innings, over and ball strings go through
    /// int.Parse, which throws on non-numeric text. Points are recomputed against the pick already
    /// stored in the slot, and the pick itself is left unchanged.
    /// </summary>
    void UpdateCommentaryInMatchState(Commentary commentary)
    {
        int overNo = int.Parse(commentary.overNo);
        int ballNo = int.Parse(commentary.ballNo);
        int innings = int.Parse(commentary.innings);
        int index = GetBallIndex(innings, overNo, ballNo);

        matchState.allBalls[index].innings = int.Parse(commentary.innings);
        matchState.allBalls[index].ballNo = ballNo;
        matchState.allBalls[index].matchID = matchState.matchID;
        matchState.allBalls[index].overNo = overNo;
        matchState.allBalls[index].outcome = commentary.score;
        matchState.allBalls[index].pointsEarned = Constants.CalculatePoints(matchState.allBalls[index].userSelection,commentary.score);
        matchState.allBalls[index].commentry = commentary.comment;
    }

    /// <summary>
    /// overBall holds "over.ball" with a zero-based over, hence the +1: "4.2" becomes over 5, ball 2. A
    /// value without a dot throws.
    /// </summary>
    void SaveToMatchState(DS.BallEntryDB ballEntryDB)
    {
        string[] overBall = ballEntryDB.overBall.Split(new string[]{"."},StringSplitOptions.None);
        int overNo = int.Parse(overBall[0])+1;
        int ballNo = int.Parse(overBall[1]);
        int innings = ballEntryDB.innings;
        int index = GetBallIndex(innings,overNo,ballNo);
        matchState.allBalls[index].innings = innings;
        matchState.allBalls[index].ballNo = ballNo;
        matchState.allBalls[index].matchID = matchState.matchID;
        matchState.allBalls[index].overNo = overNo;
        matchState.allBalls[index].userSelection = ballEntryDB.userSelection;
        matchState.allBalls[index].outcome = ballEntryDB.outcome;
        matchState.allBalls[index].pointsEarned = Constants.CalculatePoints(ballEntryDB.userSelection, ballEntryDB.outcome);
        // Commentary text is blanked here; the commentary loop that runs afterwards in AssignState
        // fills it for the balls the feed covers.
        matchState.allBalls[index].commentry = string.Empty;
    }

    /// <summary>
    /// Inverse of the layout built in AssignState: with 20 overs, innings 2, over 1, ball 1 gives
    /// 1*120 + 0 + 0 = 120. Over and ball are one-based. No range check is made, so out-of-range
    /// values give another ball's slot or an index outside the array.
    /// </summary>
    int GetBallIndex(int innings, int overNo, int ballNo)
    {
        return (innings-1)*(matchState.totalOvers*6)+6*(overNo-1)+(ballNo-1);
    }

    /// <summary>
    /// Refreshes an open match from a new feed. Unlike AssignState, it keeps the existing ball
    /// array, restores nothing from the database and leaves the score and prize index alone.
    /// Reapplying all commentary is harmless, because each entry overwrites the same slot. A match
    /// missing from the feed closes the screen through the back path.
    /// </summary>
    public void TakeJsonUpdate(LiveJson liveJson)
    {
        Debug.Log("TakeJsonUpdate: GamePlay");

        bool foundMatch = false;

        for (int i = 0; i < liveJson.matches.Count; i++)
        {
            if (matchState.matchID == liveJson.matches[i].matchID)
            {
                jsonMatch = liveJson.matches[i];
                foundMatch = true;
            }
        }

        if (!foundMatch)
        {
            OnBackButtonPress();
            return;
        }

        UpdateHeader();
        foreach (Commentary commentary in jsonMatch.commentary)
        {
            UpdateCommentaryInMatchState(commentary);
        }

        matchState.lastInnings = jsonMatch.lastInnings;
        matchState.lastOver = jsonMatch.lastOver;
        matchState.lastBall = jsonMatch.lastBall;

        UpdateCommentary();

        if (jsonMatch.status == "completed")
        {
            UpdateMatchResults();
        }
        else
        {
            HandleRowsAndSections();
        }
    }

    /// <summary>
    /// Needs at least two teams in the feed entry. While the first team's wickets are null, both
    /// detail lines are blank; otherwise the second team's line appears only once the first innings
    /// counts as finished.
    /// </summary>
    void UpdateHeader()
    {
        gamePlayHeader.UpdateTeamName(jsonMatch.teams[0].name, jsonMatch.teams[1].name);
        gamePlayHeader.UpdateTeamFlags(LiveDB.instance.GetFlag(jsonMatch.teams[0].teamID), LiveDB.instance.GetFlag(jsonMatch.teams[1].teamID));
        gamePlayHeader.dateTimeText.text = jsonMatch.date;


        if (jsonMatch.teams[0].wickets != null)
        {
            // Finished means wickets at Constants.maxWickets or more, or the whole-over part of
            // the overs string plus one reaching totalOvers. For example, overs "19.3" in a
            // 20-over match gives 19 + 1 = 20, so both teams show.
            if (int.Parse(jsonMatch.teams[0].wickets) >= Constants.maxWickets || int.Parse(jsonMatch.teams[0].overs.Split(new string[]{"."},StringSplitOptions.None)[0]) + 1 >= jsonMatch.totalOvers)
            {
                gamePlayHeader.UpdateTeamDetail(jsonMatch.teams[0].runs + "/" + jsonMatch.teams[0].wickets, jsonMatch.teams[0].overs + string.Empty,
                    jsonMatch.teams[1].runs + "/" + jsonMatch.teams[1].wickets, jsonMatch.teams[1].overs + string.Empty);
            }
            else
            {
                gamePlayHeader.UpdateTeamDetail(jsonMatch.teams[0].runs + "/" + jsonMatch.teams[0].wickets, jsonMatch.teams[0].overs + string.Empty
                    , string.Empty, string.Empty);

            }
        }
        else
        {
            gamePlayHeader.UpdateTeamDetail(string.Empty, string.Empty
                , string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Before the first team's wickets are set, the window is empty. Otherwise it runs from the
    /// start of the current innings (slot 0, or totalOvers*6 for the second innings) to the last
    /// ball. UpdateScore runs at the end either way.
    /// </summary>
    void UpdateCommentary()
    {
        if (jsonMatch.teams[0].wickets != null)
        {
            int index = GetBallIndex(jsonMatch.lastInnings, jsonMatch.lastOver, jsonMatch.lastBall);
            commentrySection.UpdateCommentry(matchState.allBalls,(jsonMatch.lastInnings <= 1) ? 0 : jsonMatch.totalOvers*6, index);
            if (jsonMatch.commentary.Count > 0)
            {
                
                BallDetail ball = matchState.allBalls[index];
            }
        }
        else
        {
            commentrySection.UpdateCommentry(matchState.allBalls, 0, 0);
        }

        UpdateScore();
    }

    /// <summary>
    /// Lays out the slots around the last ball in one walk of the index: rows 0 and 1 for the last
    /// ball and the next, the prediction row for the slot after that, then genRows from 3 onward
    /// for later slots. The index advances once per row even when the row is null. A slot is shown
    /// only when its index is above zero, inside the array and in the innings given by lastInnings.
    /// </summary>
    void HandleRowsAndSections()
    {
        predictionPanel.SetActive(true);
        gameplayMatchResults.gameObject.SetActive(false);
        int index = GetBallIndex(jsonMatch.lastInnings, jsonMatch.lastOver, jsonMatch.lastBall);

        for (int i = 0; i < 2; i++)
        {
            if (genRows[i] != null)
            {
                if (index > 0 && index < matchState.allBalls.Length && matchState.lastInnings == matchState.allBalls[index].innings)
                {
                    // Row labels use a zero-based over, so over 5, ball 2 shows as "4.2", the same
                    // format SaveToMatchState reads.
                    genRows[i].UpdateDisplay((matchState.allBalls[index].overNo - 1) + "." + matchState.allBalls[index].ballNo,
                        matchState.allBalls[index].userSelection, matchState.allBalls[index].outcome);
                    genRows[i].gameObject.SetActive(true);

                    if (i == 0)
                    {
                        // Sound and score submission run once per new ball, tracked by
                        // tempCurrentBallIndex (kept per match across runs), so refreshes of the
                        // same ball and reopening the match do not count twice.
                        if (tempCurrentBallIndex != index)
                        {
                            // Plays sound 3 when the pick matches the outcome, 4 for a non-empty
                            // wrong pick, and 1 when no pick was made.
                            if (matchState.allBalls[index].userSelection == matchState.allBalls[index].outcome)
                            {
                                SoundManager.instance.PlaySound(3);
                            }
                            else if (matchState.allBalls[index].userSelection.Length >= 1)
                            {
                                SoundManager.instance.PlaySound(4);
                            }
                            else
                            {
                                SoundManager.instance.PlaySound(1);
                            }

                            tempCurrentBallIndex = index;
                            PlayerPrefs.SetInt("CountedBall" + matchState.matchID, index);
                            Debug.Log("****** In HandleRowsAndColumns() 1:" + matchState.matchID + ": " + matchState.score + "_" + matchState.lastBall + "_" + matchState.lastOver + "_" + matchState.lastInnings);
                            // Submits the stored score plus this ball's points; together with the
                            // index check above, each ball adds its points once.
                            ScoreSubmitter.instance.SubmitScore(matchState.matchID, ScoreSubmitter.instance.GetScore(matchState.matchID) + Constants.CalculatePoints(matchState.allBalls[index].userSelection,matchState.allBalls[index].outcome));
                            UpdateScore();
                        }
                    }
                }
                else
                {
                    genRows[i].gameObject.SetActive(false);
                }
            }
            index++;
        }

        bool isBettingTrika = false;
        bool isBettingSuccess = false;
        // Runs once, for the single prediction slot.
        for (int i = 0; i < 1; i++)
        {
            if (index > 0 && index < matchState.allBalls.Length && matchState.lastInnings == matchState.allBalls[index].innings)
            {
                // IsBettingTricaPossible returns true as shown, so the row appears whenever the
                // slot passes the checks above.
                isBettingTrika = IsBettingTricaPossible(matchState.allBalls[index].innings, matchState.allBalls[index].overNo, matchState.allBalls[index].ballNo);
                if (isBettingTrika)
                {
                    if (predictionRows[i] != null)
                    {
                        predictionRows[i].gameObject.SetActive(true);
                        predictionRows[i].UpdateBall(this.matchState.allBalls[index]);
                    }
                    isBettingSuccess = true;
                }
                else
                {
                    if (predictionRows[i] != null)
                    {
                        predictionRows[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (predictionRows[i] != null)
                {
                    predictionRows[i].gameObject.SetActive(false);
                }
            }

            index++;
        }

        // The remaining rows show the balls after the prediction slot, with the same visibility
        // checks as rows 0 and 1.
        for (int i = 3; i < genRows.Length; i++)
        {
            if (genRows[i] != null)
            {
                if (index > 0 && index < matchState.allBalls.Length && matchState.lastInnings == matchState.allBalls[index].innings)
                {
                    genRows[i].UpdateDisplay((matchState.allBalls[index].overNo - 1) + "." + matchState.allBalls[index].ballNo,
                        matchState.allBalls[index].userSelection, matchState.allBalls[index].outcome);
                    genRows[i].gameObject.SetActive(true);

                    if (i == 1)
                    {
                        if (tempCurrentBallIndex != index)
                        {
                            tempCurrentBallIndex = index;
                            Debug.Log("****** In HandleRowsAndColumns() 2:" + matchState.matchID + ": " + matchState.score + "_" + matchState.lastBall + "_" + matchState.lastOver + "_" + matchState.lastInnings);
                            ScoreSubmitter.instance.SubmitScore(matchState.matchID, ScoreSubmitter.instance.GetScore(matchState.matchID) + Constants.CalculatePoints(matchState.allBalls[index].userSelection, matchState.allBalls[index].outcome));
                            UpdateScore();
                        }
                    }
                }
                else
                {
                    genRows[i].gameObject.SetActive(false);
                }
            }
            index++;
        }

    }

    /// <summary>
    /// Stores a pick by locating the ball's slot from its innings, over and ball, then writes the
    /// whole slot to the local database. pointsEarned is not recomputed here; the next commentary
    /// pass over that ball does it.
    /// </summary>
    public void UpdateBallUserSelection(BallDetail forBall)
    {
        int index = GetBallIndex(forBall.innings, forBall.overNo, forBall.ballNo);
        matchState.allBalls[index].userSelection = forBall.userSelection;
        DS.DataServiceHandler.instance.UpdateBallEntry(matchState.allBalls[index]);
    }

    /// <summary>
    /// A winner is assumed unless winningTeam equals the empty string, so a null value also takes
    /// the winner branch. Without a winner, the reason "abandoned" gets its own message and any
    /// other reason shows "No Result".
    /// </summary>
    public void UpdateMatchResults()
    {
        predictionPanel.SetActive(false);
        gameplayMatchResults.gameObject.SetActive(true);

        if (jsonMatch.matchResult.winningTeam != string.Empty)
        {
            gameplayMatchResults.SetNoResultTextOnOff(false);
            gameplayMatchResults.UpdateWinningTeam(jsonMatch.matchResult.winningTeam);

            if (jsonMatch.matchResult.wonByRuns)
            {
                // Together with the winner text this reads as the team name, "Won the Match by",
                // then a margin such as "45 Runs".
                gameplayMatchResults.UpdateResults(jsonMatch.matchResult.resultCount + " Runs");
            }
            else
            {
                gameplayMatchResults.UpdateResults(jsonMatch.matchResult.resultCount + " Wickets");
            }

            if (jsonMatch.matchResult.manOfTheMatch != string.Empty)
            {
                gameplayMatchResults.UpdateManOfTheMatch(jsonMatch.matchResult.manOfTheMatch);
            }
            else
            {
                gameplayMatchResults.UpdateManOfTheMatch("TBD");
            }
        }
        else
        {
            if (jsonMatch.matchResult.reason == "abandoned")
            {
                gameplayMatchResults.SetMatchDrawMessage("Match\nAbandoned");
            }
            else
            {
                gameplayMatchResults.SetMatchDrawMessage("No Result");
            }
            gameplayMatchResults.SetNoResultTextOnOff(true);
        }
    }

    bool IsBettingTricaPossible(int forInnings, int forOver, int forBall)
    {
        return true;
    }

    void Update()
    {
        // Escape is also the Android back button in Unity. The answered-questions flag is cleared
        // even when the press only closed overlays.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackButtonPress();

            #region Question Handler

            QuestionsManager._instance.isAnsweredQuestionsTabOpen = false;

            #endregion
        }
    }

    //Score Update
    public void UpdateScore()
    {
        // Reloads the score from ScoreSubmitter and advances at most one prize per call. With
        // thresholds 50 and 100 and a score that jumps from 40 to 120, the first call shows
        // 120/50, submits prize 0 and moves to index 1; the next call submits prize 1. Prizes
        // already passed when AssignState set the index are never submitted here.
        matchState.score = ScoreSubmitter.instance.GetScore(matchState.matchID);

        if (matchState.nextPrizeIndex < jsonMatch.prizes.Count)
        {
            scoreFooter.UpdateScores(matchState.score, jsonMatch.prizes[matchState.nextPrizeIndex].pointsRequired, jsonMatch.prizes[matchState.nextPrizeIndex].prizeName);
            scoreFooter.UpdatePrize(jsonMatch.prizes[matchState.nextPrizeIndex].imageURL);
            scoreFooter.gameObject.SetActive(true);

            if (matchState.score >= jsonMatch.prizes[matchState.nextPrizeIndex].pointsRequired)
            {
                PrizeSubmitter.instance.SubmitPrize(matchState.matchID, jsonMatch.prizes[matchState.nextPrizeIndex].prizeID);
                matchState.nextPrizeIndex++;
            }
        }
        else
        {
            // Past the last prize the footer keeps showing the final one; with no prizes it hides.
            int lastPrizeIndex = jsonMatch.prizes.Count - 1;
            if (lastPrizeIndex < 0)
            {
                scoreFooter.gameObject.SetActive(false);
                return;
            }
            scoreFooter.UpdateScores(matchState.score, jsonMatch.prizes[lastPrizeIndex].pointsRequired, jsonMatch.prizes[lastPrizeIndex].prizeName);
            scoreFooter.UpdatePrize(jsonMatch.prizes[lastPrizeIndex].imageURL);
            scoreFooter.gameObject.SetActive(true);
        }
    }
}
