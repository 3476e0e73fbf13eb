using System;
using System.Globalization;
using UnityEngine;

public static class Constants
{
    /// <summary>
    /// Points for guessing each ball outcome; LiveDB replaces them with the database's ScoreCriteria.
    /// </summary>
    public static int scoreCriteriaW = 10;
    public static int scoreCriteria6 = 6;
    public static int scoreCriteria4 = 4;
    public static int scoreCriteria2 = 2;
    public static int scoreCriteria1 = 1;
    public static int scoreCriteria0 = 1;
    public static int scoreCriteriaDot = 1;

    /// <summary>
    /// The match id that stands for the general questions, not one match's.
    /// </summary>
    public const string matchIDforQuestion = "general";
    public static bool isAppStart;
    public const string firebaseURL = "https://questions-db.example/";
    /// <summary>
    /// The PlayerPrefs mark of an answered question.
    /// </summary>
    public const int Answered = 1;
    public const int maxWickets = 10;
    public const string notAnwered = "Not Answered";
    public const string waitingForResult = "Waiting for result";
    public const string questionsSubmited = "QuestionSubmitted";
    public const string firebaseQuestionType = "question";

    /// <summary>
    /// The outcome's points when the selection equals it ("." is the dot ball); otherwise 0.
    /// </summary>
    public static int CalculatePoints(string userSelection, string outcome)
    {
        if (string.IsNullOrEmpty(userSelection) || userSelection != outcome)
        {
            return 0;
        }
        switch (outcome)
        {
            case "W": return scoreCriteriaW;
            case "6": return scoreCriteria6;
            case "4": return scoreCriteria4;
            case "2": return scoreCriteria2;
            case "1": return scoreCriteria1;
            case "0": return scoreCriteria0;
            case ".": return scoreCriteriaDot;
            default: return 0;
        }
    }

    /// <summary>
    /// The schedule's ISO start time as shown to the player, e.g. "31 Dec 2026, 14:00 GMT".
    /// </summary>
    public static DateTime ParseDate(string iso)
    {
        return DateTime.Parse(iso, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
    }

    public static string FormatDate(string iso)
    {
        return ParseDate(iso).ToString("dd MMM yyyy, HH:mm 'GMT'", CultureInfo.InvariantCulture);
    }

    public static string GetUniqueID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
}
