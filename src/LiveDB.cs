/*
 * Keeps an in-memory list of cricket matches in step with a Firebase Realtime Database and hands
 * it to the menu and gameplay screens. On Start it reads the version, prize, scoring and live-feed
 * nodes once. When the live-feed read succeeds, the match schedule is read and liveJson is filled
 * with matches from two days back onward. Detailed feed data is then merged into those entries,
 * and a change listener on the feed is attached. Each merge keeps the schedule's day, month and
 * date, re-sorts the list by date and pushes it to whichever screen is active. Any failed read,
 * any listener error or a newer published version loads the VersionCheck scene.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using System;
using System.Globalization;
using Firebase.Database;
using Firebase.Unity.Editor;
using Firebase.Extensions;
using Newtonsoft.Json;
using Assets.Scripts.MyCustomComponents;
using Assets.Scripts.Models;

/// <summary>
/// Awake stores the component in the static instance field, so other code reaches the most recently
/// awakened LiveDB through LiveDB.instance.
/// </summary>
public class LiveDB : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; a second LiveDB in the scene would overwrite it.
    /// </summary>
    public static LiveDB instance;

    /// <summary>
    /// Root reference, taken in Start after the editor database URL has been set.
    /// </summary>
    DatabaseReference dbRef;

    /// <summary>
    /// SendUpdate reads this and gameplayManager on every merge, so both must be assigned in the
    /// inspector.
    /// </summary>
    public MatchSelectionController mainMenu;
    public GamePlayManager gameplayManager;
    /// <summary>
    /// Rebuilt by PopulateLiveMatches with one entry per schedule child, whether or not that match
    /// is kept in liveJson; GetShortNameFor searches it.
    /// </summary>
    public MatchShortData[] allMatchesShortData;
    /// <summary>
    /// Lookup table for GetFlag; its first entry doubles as the fallback for unknown team IDs.
    /// </summary>
    public Flag[] allFlags;

    [SerializeField]
    public LiveJson liveJson;
    [SerializeField]
    public List<Prize> allPrizes;
    public Text displayText;

    /// <summary>
    /// Latest snapshot of the live-feed node; HandleRoanuzSnapshot reads it, so it must be set
    /// before that method runs.
    /// </summary>
    DataSnapshot roanuzSnapshot;

    void Awake()
    {
        instance = this;
        // Created in Awake, before any database callback from Start can add to it.
        liveJson = new LiveJson();
        liveJson.matches = new List<MatchJson>();
        allPrizes = new List<Prize>();
        // Keeps the device screen on while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    // Use this for initialization
    void Start()
    {
        // The editor database URL has to be set before DefaultInstance.RootReference is taken on
        // the next line.
        Firebase.FirebaseApp.DefaultInstance.SetEditorDatabaseUrl("https://cricket-live-db.example/");
        dbRef = FirebaseDatabase.DefaultInstance.RootReference;
        // The four reads started here run concurrently, and their callbacks run on the main thread
        // in completion order. Prizes or scoring values may therefore not be loaded yet when the
        // first matches are built.
        HandleVersionCheck();

        PopulatePrizeAndSpells();
        PopulateScoringCriteria();
        // Starts the chain: feed read, then schedule read, then merge, then the feed change
        // listener.
        StartLiveMatchesPopulation();
    }

    void OnDestroy()
    {
        // Detaches the three handlers attached elsewhere, so the database stops calling methods on
        // a destroyed object.
        FirebaseDatabase.DefaultInstance.GetReference("Versions").ValueChanged -= HandleVersionChange;
        FirebaseDatabase.DefaultInstance.GetReference("Prize").ValueChanged -= HandlePrizeChange;
        FirebaseDatabase.DefaultInstance.GetReference("roanuz-cricket").ValueChanged -= HandleRoanuzChange;
    }

    private void StartLiveMatchesPopulation()
    {
        // On success the snapshot is stored first, because PopulateLiveMatches ends by calling
        // HandleRoanuzSnapshot, which reads roanuzSnapshot.
        FirebaseDatabase.DefaultInstance
            .GetReference("roanuz-cricket").GetValueAsync().ContinueWithOnMainThread(task =>
            {
                // A failed read sends the player to the VersionCheck scene; there is no retry
                // here.
                if (task.IsFaulted)
                {
                    SceneManager.LoadScene("VersionCheck");
                }
                else if (task.IsCompleted)
                {
                    roanuzSnapshot = task.Result;
                    PopulateLiveMatches();
                }
            });
    }

    /// <summary>
    /// Reads ScoreCriteria once, with no change listener, and copies each point value into a static
    /// field on Constants.
    /// </summary>
    void PopulateScoringCriteria()
    {
        FirebaseDatabase.DefaultInstance
          .GetReference("ScoreCriteria").GetValueAsync().ContinueWithOnMainThread(task =>
          {
              if (task.IsFaulted)
              {
                  SceneManager.LoadScene("VersionCheck");
              }
              else if (task.IsCompleted)
              {
                  DataSnapshot scoringCriteriaSnapshot = task.Result;
                  foreach (DataSnapshot scoringSnapshot in scoringCriteriaSnapshot.Children)
                  {
                      // Each child holds a BallResult string and a Score number. For example, a
                      // child with BallResult "6" and Score 10 sets scoreCriteria6 to 10. Unknown
                      // results are skipped, and when two children share a result the later one
                      // wins.
                      switch (JsonConvert.DeserializeObject<string>(scoringSnapshot.Child("BallResult").GetRawJsonValue()))
                      {
                          case "W":
                              Constants.scoreCriteriaW = JsonConvert.DeserializeObject<int>(scoringSnapshot.Child("Score").GetRawJsonValue());
                              Debug.Log("scoreCriteriaW: " + Constants.scoreCriteriaW);
                              break;
                          case "6":
                              Constants.scoreCriteria6 = JsonConvert.DeserializeObject<int>(scoringSnapshot.Child("Score").GetRawJsonValue());
                              Debug.Log("scoreCriteria6: " + Constants.scoreCriteria6);
                              break;
                          case "4":
                              Constants.scoreCriteria4 = JsonConvert.DeserializeObject<int>(scoringSnapshot.Child("Score").GetRawJsonValue());
                              Debug.Log("scoreCriteria4: " + Constants.scoreCriteria4);
                              break;
                          case "2":
                              Constants.scoreCriteria2 = JsonConvert.DeserializeObject<int>(scoringSnapshot.Child("Score").GetRawJsonValue());
                              Debug.Log("scoreCriteria2: " + Constants.scoreCriteria2);
                              break;
                          case "1":
                              Constants.scoreCriteria1 = JsonConvert.DeserializeObject<int>(scoringSnapshot.Child("Score").GetRawJsonValue());
                              Debug.Log("scoreCriteria1: " + Constants.scoreCriteria1);
                              break;
                          case "0":
                              Constants.scoreCriteria0 = JsonConvert.DeserializeObject<int>(scoringSnapshot.Child("Score").GetRawJsonValue());
                              Debug.Log("scoreCriteria0: " + Constants.scoreCriteria0);
                              break;
                          case ".":
                              Constants.scoreCriteriaDot = JsonConvert.DeserializeObject<int>(scoringSnapshot.Child("Score").GetRawJsonValue());
                              Debug.Log("scoreCriteriaDot: " + Constants.scoreCriteriaDot);
                              break;
                          default:
                              break;
                      }
                  }
              }
          });
    }

    void UpdateScoring()
    {
    }

    /// <summary>
    /// The prize list is loaded once here and reloaded by the listener; both paths go through
    /// UpdatePrizes.
    /// </summary>
    void PopulatePrizeAndSpells()
    {
        FirebaseDatabase.DefaultInstance
            .GetReference("Prize").GetValueAsync().ContinueWithOnMainThread(task =>
            {
                if (task.IsFaulted)
                {
                    SceneManager.LoadScene("VersionCheck");
                }
                else if (task.IsCompleted)
                {
                    UpdatePrizes(task.Result);
                }
            });

        // A ValueChanged listener also fires once with the current data after it is attached, so
        // UpdatePrizes usually runs twice at startup.
        FirebaseDatabase.DefaultInstance.GetReference("Prize").ValueChanged += HandlePrizeChange;
    }

    void HandlePrizeChange(object sender, ValueChangedEventArgs args)
    {
        // On a listener error the snapshot is not used; the error is logged and VersionCheck is
        // loaded.
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            SceneManager.LoadScene("VersionCheck");
            return;
        }

        // Do something with the data in args.Snapshot
        UpdatePrizes(args.Snapshot);
    }

    /// <summary>
    /// Starts a new list, so prizes deleted from the database disappear; each child is deserialized
    /// into a Prize by Json.NET.
    /// </summary>
    void UpdatePrizes(DataSnapshot prizeSnapshot)
    {
        allPrizes = new List<Prize>();
        foreach (DataSnapshot prizeData in prizeSnapshot.Children)
        {
            allPrizes.Add(JsonConvert.DeserializeObject<Prize>(prizeData.GetRawJsonValue()));
        }
    }

    /// <summary>
    /// Runs on every change to the feed node: it stores the new snapshot and repeats the merge and
    /// push.
    /// </summary>
    void HandleRoanuzChange(object sender, ValueChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            SceneManager.LoadScene("VersionCheck");
            return;
        }

        // Do something with the data in args.Snapshot
        roanuzSnapshot = args.Snapshot;
        HandleRoanuzSnapshot();
    }

    /// <summary>
    /// Builds allMatchesShortData and the initial liveJson entries from MatchSchedule, then merges
    /// the feed and attaches the feed listener.
    /// </summary>
    void PopulateLiveMatches()
    {
        bool matchAdded = false;
        FirebaseDatabase.DefaultInstance
            .GetReference("MatchSchedule").GetValueAsync().ContinueWithOnMainThread(task =>
            {
                if (task.IsFaulted)
                {
                    SceneManager.LoadScene("VersionCheck");
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot recentMatchesSnapshot = task.Result;
                    // The window starts two UTC days back. On 15 June this gives day 13 of month
                    // 6. On 1 March the day is -1, which wraps to day 29 of month 2. In January
                    // the month becomes 0, which lines up with a previous-year December, counted
                    // below as 12 - 12 = 0.
                    int currentDay = DateTime.UtcNow.Day, currentMonth = DateTime.UtcNow.Month;
                    currentDay-=2;
                    if (currentDay <= 0)
                    {
                        currentDay += 30;
                        currentMonth--;
                    }
                    // Sized to the child count and filled one slot per child, so every slot is
                    // set.
                    allMatchesShortData = new MatchShortData[recentMatchesSnapshot.ChildrenCount];
                    int j = 0;
                    foreach (DataSnapshot matchSnapshot in recentMatchesSnapshot.Children)
                    {
                        MatchShortData shortData = new MatchShortData();
                        shortData.matchID = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("key").GetRawJsonValue());
                        shortData.relatedName = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("related_name").GetRawJsonValue());
                        shortData.shortName = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("short_name").GetRawJsonValue());
                        allMatchesShortData[j] = shortData;
                        j++;
                        // Reset for each child before the duplicate check below.
                        matchAdded = false;
                        // A match is kept if it starts on or after the window start within the
                        // same or a later month, or in any later month. A day before the window
                        // start in a later month is still kept by the second test. Months of
                        // another year are counted on from the current year's.
                        int yearMonths = 12 * (Constants.ParseDate(JsonConvert.DeserializeObject<string>(matchSnapshot.Child("start_date/iso").GetRawJsonValue())).Year - DateTime.UtcNow.Year);
                        // With the window at day 13 of month 6: a match on 20 June is kept by the
                        // first test, 5 July by the second, while 10 June and 25 May are dropped.
                        if ((JsonConvert.DeserializeObject<int>(matchSnapshot.Child("start_date/day").GetRawJsonValue()) >= currentDay && JsonConvert.DeserializeObject<int>(matchSnapshot.Child("start_date/month").GetRawJsonValue()) + yearMonths >= currentMonth)
                            || JsonConvert.DeserializeObject<int>(matchSnapshot.Child("start_date/month").GetRawJsonValue()) + yearMonths > currentMonth)
                        {
                            // Basic entry built from the schedule, with empty commentary, zeroed
                            // ball counters and totalOvers set to 50. It keeps these values until
                            // HandleRoanuzSnapshot replaces the entry with one built from the
                            // feed.
                            MatchJson match = new MatchJson();
                            match.commentary = new List<Commentary>();
                            match.lastInnings = 0;
                            match.lastOver = 0;
                            match.lastBall = 0;
                            match.matchID = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("key").GetRawJsonValue());
                            match.tournamentName = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("related_name").GetRawJsonValue());
                            match.groundName = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("venue").GetRawJsonValue());
                            // The stored month includes yearMonths, so the month*31 + day sort in
                            // HandleRoanuzSnapshot orders matches across a year boundary.
                            match.date = Constants.FormatDate(JsonConvert.DeserializeObject<string>(matchSnapshot.Child("start_date/iso").GetRawJsonValue()));
                            match.day = JsonConvert.DeserializeObject<int>(matchSnapshot.Child("start_date/day").GetRawJsonValue());
                            match.month = JsonConvert.DeserializeObject<int>(matchSnapshot.Child("start_date/month").GetRawJsonValue()) + yearMonths;
                            match.status = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("status").GetRawJsonValue());
                            match.totalOvers = 50;
                            match.teams = new List<Team>();
                            Team team1 = new Team(), team2 = new Team();
                            team1.name = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/a/name").GetRawJsonValue());
                            team2.name = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/b/name").GetRawJsonValue());
                            team1.teamID = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/a/key").GetRawJsonValue());
                            team2.teamID = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/b/key").GetRawJsonValue());
                            match.teams.Add(team1);
                            match.teams.Add(team2);
                            // Prizes stay empty until the feed rebuilds the match, because only
                            // CreateAMatchJsonFor copies them in.
                            match.prizes = new List<Prize>();
                            match.matchResult = CreateMatchResults(matchSnapshot);
                            // Skips a matchID already in liveJson, so if the schedule lists the
                            // same key twice, the first entry is kept.
                            foreach (MatchJson element in liveJson.matches)
                            {
                                if (element.matchID == match.matchID)
                                {
                                    matchAdded = true;
                                }
                            }
                            if (!matchAdded)
                                liveJson.matches.Add(match);
                        }
                    }
                    DS.DataServiceHandler.instance.RemoveInvalidEntries();
                    // Merges the snapshot from the startup read, then attaches the listener, whose
                    // first event merges the current feed data again.
                    HandleRoanuzSnapshot();
                    // Attached only here, so feed changes are ignored until the schedule has been
                    // loaded.
                    FirebaseDatabase.DefaultInstance.GetReference("roanuz-cricket").ValueChanged += HandleRoanuzChange;
                }
            });
    }

    void HandleRoanuzSnapshot()
    {
        // Only feed children whose key matches a listed matchID are used, so the feed can update
        // matches but never add them.
        foreach (DataSnapshot matchSnapshot in roanuzSnapshot.Child("recent-matches").Children)
        {
            MatchJson arrayMatch;
            // Walks backwards because a replaced entry is removed and appended at the end. For
            // example, [A, B, C] with B replaced becomes [A, C, B'], and the next step checks
            // index 0, so B' is not visited again.
            for (int i = liveJson.matches.Count - 1; i >= 0; i--)
            {
                if (matchSnapshot.Key == liveJson.matches[i].matchID)
                {
                    arrayMatch = CreateAMatchJsonFor(matchSnapshot);
                    if (arrayMatch != null && arrayMatch.matchID == liveJson.matches[i].matchID)
                    {
                        // The schedule's day, month and date are copied over, because the feed's
                        // own date comes from start_date/str and the sort needs the schedule's
                        // month and day.
                        arrayMatch.day = liveJson.matches[i].day;
                        arrayMatch.month = liveJson.matches[i].month;
                        arrayMatch.date = liveJson.matches[i].date;
                        liveJson.matches.RemoveAt(i);
                        liveJson.matches.Add(arrayMatch);
                    }
                }
            }
        }
        // Orders by month*31 + day. For example, 5 March gives 98 and 28 February gives 90. The
        // month is counted on from the current year's, so a January match of next year sorts
        // after a December one. Ties return 1 both ways, so their order is not fixed.
        liveJson.matches.Sort((x,y) => { return x.month*31 + x.day < y.month*31 + y.day ? -1 : 1; });
        // Pushes only after the sort, so the screens always receive the list in date order.
        SendUpdate();
    }

    /// <summary>
    /// Builds a full match from one feed child: recent commentary, status, overs, first-innings
    /// scores, team order, this match's prizes and the result.
    /// </summary>
    MatchJson CreateAMatchJsonFor(DataSnapshot matchSnapshot)
    {
        MatchJson match = new MatchJson();
        match.commentary = new List<Commentary>();
        // Commentary is collected only when a last ball exists; otherwise it stays empty and the
        // ball counters stay at 0.
        if (matchSnapshot.HasChild("now/last_ball"))
        {
            Commentary latestCommentary = new Commentary();
            latestCommentary.comment = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("now/last_ball/comment").GetRawJsonValue());
            latestCommentary.ballNo = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("now/last_ball/ball").GetRawJsonValue());
            latestCommentary.overNo = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("now/last_ball/over").GetRawJsonValue());
            latestCommentary.innings = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("now/last_ball/innings").GetRawJsonValue());
            latestCommentary.score = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("now/last_ball/wicket").GetRawJsonValue());
            // An empty wicket field means runs are scored: more than 6 becomes "6", 5 becomes "4"
            // and 3 becomes "2", while 0, 1, 2, 4 and 6 stay as they are. A non-empty wicket field
            // becomes "W". These strings match the BallResult keys read by
            // PopulateScoringCriteria.
            if (latestCommentary.score == string.Empty)
            {
                latestCommentary.score = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("now/last_ball/runs").GetRawJsonValue());
                // int.Parse throws if runs is not an integer string.
                if (int.Parse(latestCommentary.score) > 6)
                    latestCommentary.score = "6";
                else
                {
                    if (int.Parse(latestCommentary.score) == 5)
                        latestCommentary.score = "4";
                    else
                    {
                        if (int.Parse(latestCommentary.score) == 3)
                            latestCommentary.score = "2";
                    }
                }
            }
            else
            {
                latestCommentary.score = "W";
            }
            match.commentary.Add(latestCommentary);
            // The innings, over and ball strings must be integers, or int.Parse throws and the
            // match is not built.
            match.lastInnings = int.Parse(latestCommentary.innings);
            match.lastOver = int.Parse(latestCommentary.overNo);
            match.lastBall = int.Parse(latestCommentary.ballNo);

            //Other balls
            DataSnapshot ballsSnapshot = matchSnapshot.Child("balls");
            // Keeps balls from the same innings whose over is within one of the last ball's over;
            // with the last ball in over 12, overs 11, 12 and 13 qualify.
            foreach (DataSnapshot ballSnapshot in ballsSnapshot.Children)
            {
                if (JsonConvert.DeserializeObject<string>(ballSnapshot.Child("innings").GetRawJsonValue()) == latestCommentary.innings)
                {
                    // The over is parsed from raw JSON text here, so it must be stored as a JSON
                    // number; a quoted value would make int.Parse throw.
                    if (Mathf.Abs(int.Parse(ballSnapshot.Child("over").GetRawJsonValue()) - int.Parse(latestCommentary.overNo)) <= 1)
                    {
                        Commentary tempCommentary = new Commentary();
                        tempCommentary.comment = JsonConvert.DeserializeObject<string>(ballSnapshot.Child("comment").GetRawJsonValue());
                        tempCommentary.ballNo = JsonConvert.DeserializeObject<string>(ballSnapshot.Child("ball").GetRawJsonValue());
                        tempCommentary.overNo = JsonConvert.DeserializeObject<string>(ballSnapshot.Child("over").GetRawJsonValue());
                        tempCommentary.innings = JsonConvert.DeserializeObject<string>(ballSnapshot.Child("innings").GetRawJsonValue());
                        tempCommentary.score = JsonConvert.DeserializeObject<string>(ballSnapshot.Child("wicket").GetRawJsonValue());
                        if (tempCommentary.score == string.Empty)
                        {
                            tempCommentary.score = JsonConvert.DeserializeObject<string>(ballSnapshot.Child("runs").GetRawJsonValue());
                            if (int.Parse(tempCommentary.score) > 6)
                                tempCommentary.score = "6";
                            else
                            {
                                if (int.Parse(tempCommentary.score) == 5)
                                    tempCommentary.score = "4";
                                else
                                {
                                    if (int.Parse(tempCommentary.score) == 3)
                                        tempCommentary.score = "2";
                                }
                            }
                        }
                        else
                        {
                            tempCommentary.score = "W";
                        }
                        match.commentary.Add(tempCommentary);
                    }
                }
            }
        }

        // The feed key becomes the matchID, which HandleRoanuzSnapshot compares with the
        // schedule's key.
        match.matchID = matchSnapshot.Key;
        match.tournamentName = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("related_name").GetRawJsonValue());
        match.groundName = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("venue").GetRawJsonValue());
        match.date = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("start_date/str").GetRawJsonValue());
        match.status = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("status").GetRawJsonValue());
        // A "started" status is replaced by the status_overview text; all other statuses are kept
        // as they are.
        if (match.status == "started")
        {
            match.status = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("status_overview").GetRawJsonValue());
        }
        // match_overs is read as a JSON string and then parsed to an int.
        match.totalOvers = int.Parse(JsonConvert.DeserializeObject<string>(matchSnapshot.Child("match_overs").GetRawJsonValue()));
        Team team1 = new Team(), team2 = new Team();
        team1.name = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/a/name").GetRawJsonValue());
        team2.name = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/b/name").GetRawJsonValue());
        team1.teamID = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/a/key").GetRawJsonValue());
        team2.teamID = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/b/key").GetRawJsonValue());
        // Only the first innings of each side (a_1 and b_1) is read. Without an innings node, all
        // six values are "0".
        if (matchSnapshot.HasChild("innings"))
        {
            team1.overs = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("innings/a_1/overs").GetRawJsonValue());
            team1.runs = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("innings/a_1/runs").GetRawJsonValue());
            team1.wickets = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("innings/a_1/wickets").GetRawJsonValue());
            team2.overs = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("innings/b_1/overs").GetRawJsonValue());
            team2.runs = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("innings/b_1/runs").GetRawJsonValue());
            team2.wickets = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("innings/b_1/wickets").GetRawJsonValue());
        }
        else
        {
            team1.overs = "0";
            team1.runs = "0";
            team1.wickets = "0";
            team2.overs = "0";
            team2.runs = "0";
            team2.wickets = "0";
        }
        match.teams = new List<Team>();
        // The first entry of the batting order decides which team is listed first: "b" puts team b
        // first, while "a", any other value or a missing node keeps a first.
        if (matchSnapshot.HasChild("batting_order"))
        {
            if (JsonConvert.DeserializeObject<string>(matchSnapshot.Child("batting_order/0/0").GetRawJsonValue()) == "a")
            {
                match.teams.Add(team1);
                match.teams.Add(team2);
            }
            else
            {
                if (JsonConvert.DeserializeObject<string>(matchSnapshot.Child("batting_order/0/0").GetRawJsonValue()) == "b")
                {
                    match.teams.Add(team2);
                    match.teams.Add(team1);
                }
                else
                {
                    Debug.Log("Batting order not defined");
                    match.teams.Add(team1);
                    match.teams.Add(team2);
                }
            }
        }
        else
        {
            Debug.Log("Batting order not defined");
            match.teams.Add(team1);
            match.teams.Add(team2);
        }


        match.prizes = new List<Prize>();
        // Copies prizes whose matchID matches and sorts them by ascending pointsRequired, so 50,
        // 10, 30 becomes 10, 30, 50.
        foreach (Prize prize in allPrizes)
        {
            if (prize.matchID == match.matchID)
            {
                match.prizes.Add(prize);
            }
        }
        match.prizes.Sort((x, y) => { return x.pointsRequired < y.pointsRequired ? -1 : 1; });
        match.matchResult = CreateMatchResults(matchSnapshot);
        return match;
    }

    /// <summary>
    /// Returns an "abandoned" result when no last ball exists. Otherwise it returns the winner's
    /// name, the man of the match and the margin, or a blank winner with the result_by text as the
    /// reason.
    /// </summary>
    MatchResults CreateMatchResults(DataSnapshot matchSnapshot)
    {
        MatchResults matchResults = new MatchResults();
        if (matchSnapshot.HasChild("now/last_ball"))
        {
            string winningTeam = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("winner_team").GetRawJsonValue()),
                manOfTheMatch = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("man_of_match").GetRawJsonValue());
            
            if (winningTeam == "a")
            {
                matchResults.winningTeam = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/a/name").GetRawJsonValue());
            }
            else if (winningTeam == "b")
            {
                matchResults.winningTeam = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("teams/b/name").GetRawJsonValue());
            }
            else
            {
                matchResults.winningTeam = string.Empty;
                matchResults.reason = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("result_by").GetRawJsonValue());
            }
            if (winningTeam == "a" || winningTeam == "b")
            {
                if (manOfTheMatch != string.Empty)
                {
                    // man_of_match holds a player key, which is looked up under
                    // players/<key>/fullname.
                    matchResults.manOfTheMatch = JsonConvert.DeserializeObject<string>(matchSnapshot.Child("players/" + manOfTheMatch + "/fullname").GetRawJsonValue());
                }
                else
                {
                    matchResults.manOfTheMatch = string.Empty;
                    Debug.Log("Man of the match not yet decided");
                }
                // A win by runs is the winner's first-innings runs minus the loser's; a 280
                // against 250 gives 30.
                if (JsonConvert.DeserializeObject<string>(matchSnapshot.Child("result_by").GetRawJsonValue()) == "runs")
                {
                    matchResults.wonByRuns = true;
                    if (winningTeam == "a")
                    {
                        matchResults.resultCount = JsonConvert.DeserializeObject<int>(matchSnapshot.Child("innings/a_1/runs").GetRawJsonValue())
                            - JsonConvert.DeserializeObject<int>(matchSnapshot.Child("innings/b_1/runs").GetRawJsonValue());
                    }
                    else
                    {
                        matchResults.resultCount = JsonConvert.DeserializeObject<int>(matchSnapshot.Child("innings/b_1/runs").GetRawJsonValue())
                            - JsonConvert.DeserializeObject<int>(matchSnapshot.Child("innings/a_1/runs").GetRawJsonValue());
                    }
                }
                else
                {
                    matchResults.wonByRuns = false;
                    if (winningTeam == "a")
                    {
                        // A win by wickets is counted as maxWickets minus the winner's first-innings
                        // wickets. For example, 3 wickets lost gives 7.
                        matchResults.resultCount = Constants.maxWickets - JsonConvert.DeserializeObject<int>(matchSnapshot.Child("innings/a_1/wickets").GetRawJsonValue());
                    }
                    else
                    {
                        matchResults.resultCount = Constants.maxWickets - JsonConvert.DeserializeObject<int>(matchSnapshot.Child("innings/b_1/wickets").GetRawJsonValue());
                    }
                }
            }
        }
        else
        {
            // Used for every match without a last ball, including ones that have not started yet.
            matchResults.winningTeam = string.Empty;
            matchResults.manOfTheMatch = string.Empty;
            matchResults.reason = "abandoned";
            matchResults.resultCount = 0;
        }
        return matchResults;
    }

    /// <summary>
    /// Only active screens receive the list; a screen that becomes active later gets it at the next
    /// merge.
    /// </summary>
    private void SendUpdate()
    {
        if (mainMenu.gameObject.activeInHierarchy)
        {
            mainMenu.TakeJsonUpdate(liveJson);
        }
        if (gameplayManager.gameObject.activeInHierarchy)
        {
            gameplayManager.TakeJsonUpdate(liveJson);
        }
    }

    /// <summary>
    /// Linear search by teamID; an unknown ID returns the first flag, so allFlags needs at least
    /// one entry.
    /// </summary>
    public Sprite GetFlag(string teamID)
    {
        foreach (Flag flag in allFlags)
        {
            if (flag.teamID == teamID)
            {
                return flag.flag;
            }
        }
        return allFlags[0].flag;
    }

    //Check if update needed
    void HandleVersionCheck()
    {
        Debug.Log("HandleVersionCheck");
        // Anything but a successful read, whether faulted or otherwise not completed, loads
        // VersionCheck.
        FirebaseDatabase.DefaultInstance
          .GetReference("Versions").GetValueAsync().ContinueWithOnMainThread(task =>
          {
              if (task.IsFaulted) {
                    SceneManager.LoadScene("VersionCheck");
                }
              else if (task.IsCompleted)
              {
                  DataSnapshot versionSnapShot = task.Result;
                  VerifyVersion(versionSnapShot);
              }else {
                  SceneManager.LoadScene("VersionCheck");
              }
          });
        // Re-checks the version whenever the Versions node changes while the app runs.
        FirebaseDatabase.DefaultInstance.GetReference("Versions").ValueChanged += HandleVersionChange;
    }

    void HandleVersionChange(object sender, ValueChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            SceneManager.LoadScene("VersionCheck");
            return;
        }

        // Do something with the data in args.Snapshot
        VerifyVersion(args.Snapshot);
    }

    /// <summary>
    /// Compares the published Android version with Application.version as decimal numbers: 1.3
    /// against "1.2" loads VersionCheck. Application.version must be a single decimal such as
    /// "1.2", or float.Parse throws. Under this comparison "1.10" reads as 1.1.
    /// </summary>
    void VerifyVersion(DataSnapshot versionSnapShot)
    {
        if (JsonConvert.DeserializeObject<float>(versionSnapShot.Child("Android/currentVersion").GetRawJsonValue()) > float.Parse(Application.version, CultureInfo.InvariantCulture))
        {
            SceneManager.LoadScene("VersionCheck");
        }
    }

    /// <summary>
    /// allMatchesShortData is set only by the schedule callback, so this must run after it. An
    /// unknown ID returns an empty string.
    /// </summary>
    public string GetShortNameFor(string matchID)
    {
        Debug.Log("finding short name for: " + matchID);
        foreach(MatchShortData shortData in allMatchesShortData)
        {
            if(shortData.matchID == matchID)
            {
                return shortData.shortName;
            }
        }
        return string.Empty;
    }
}
