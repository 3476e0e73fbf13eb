/*
 * Field-only serializable classes with no behaviour of their own. LiveJson holds a list of
 * MatchJson records, and each match nests its teams, prizes, result and commentary. MatchState and
 * LuckDraw stand alone and are not referenced by the other classes here.
 */
using System.Collections.Generic;

[System.Serializable]
public class LiveJson
{
    public List<MatchJson> matches;
}

[System.Serializable]
public class MatchJson
{
    public string matchID;
    public string tournamentName;
    public string groundName;
    public string date;
    public string status;
    /// <summary>
    /// These are separate ints beside the date string, and nothing in these classes keeps the two
    /// in step.
    /// </summary>
    public int day;
    public int month;
    public int totalOvers;
    public int lastInnings;
    public int lastOver;
    public int lastBall;
    public List<Team> teams;
    public List<Prize> prizes;
    public MatchResults matchResult;
    public List<Commentary> commentary;
}

/// <summary>
/// runs, wickets and overs stay null until play starts.
/// </summary>
[System.Serializable]
public class Team
{
    public string teamID;
    public string name;
    /// <summary>
    /// They are strings rather than ints, which is what allows them to be null.
    /// </summary>
    public string runs;
    public string wickets;
    public string overs;
}

[System.Serializable]
public class Commentary
{
    public string comment;
    public string ballNo;
    public string overNo;
    public string innings;
    public string score;
}

/// <summary>
/// Read from the database, so the names are its stored keys.
/// </summary>
[System.Serializable]
public class Prize
{
    public string prizeID;
    public string matchID;
    public string prizeName;
    public string imageURL;
    public int pointsRequired;
}

[System.Serializable]
public class MatchResults
{
    public string winningTeam;
    public string manOfTheMatch;
    public string reason;
    public bool wonByRuns;
    public int resultCount;
}

[System.Serializable]
public class MatchState
{
    public string matchID;
    public int totalOvers;
    /// <summary>
    /// This is an array, where the other classes here use List.
    /// </summary>
    public BallDetail[] allBalls;
    public int bettingBallDifference;
    public bool isMatchingResults;
    public bool isBetting;
    public int lastInnings;
    public int lastOver;
    public int lastBall;
    public int recordedInning;
    public int recordedOver;
    public int recordedBall;
    public int score;
    public int nextPrizeIndex;
}

[System.Serializable]
public class LuckDraw
{
    public string Message;
    public int statusCode;
}
