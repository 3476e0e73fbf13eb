using System.Collections.Generic;

[System.Serializable]
public class Question
{
    public string matchID;
    public string questionID;
    public string questionText;
    public string status;
    public string startTime;
    public string correctOption;
    public long duration;
    public long endTime;
    public int score;
    public List<Option> options;
    /// <summary>
    /// -1 until the answer is known.
    /// </summary>
    public int correctOptionIndex = -1;
}

[System.Serializable]
public class Option
{
    /// <summary>
    /// The option's key in the database.
    /// </summary>
    public string optionIndex;
    public string optionText;
    public int optionNumber;
    public bool isSelected;
}
