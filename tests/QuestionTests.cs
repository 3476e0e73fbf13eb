/*
 * Checks the question menu: answering and browsing questions, adding a question's points once when
 * the database gains its answer, expiry by time, filtering by match and a pushed question
 * notification. Start times are written with Now as Unix milliseconds and durations in seconds, so
 * each test sets how long a question has left. All steps go through the Game harness, reading the
 * rendered screen and the general score.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The questions and a pushed question.</summary>
public class QuestionTests
{
    /// <summary>
    /// Current Unix time in milliseconds minus the given seconds, as a string; with secondsAgo 40
    /// the value is 40000 below now.
    /// </summary>
    static string Now(int secondsAgo = 0) => (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - secondsAgo * 1000L).ToString();

    [Fact]
    public void AQuestionIsAnsweredBrowsedAndAddsItsPointsOnce()
    {
        using var game = new Game(db =>
        {
            // Starting now with 60 seconds keeps q1 open for the whole test; the regex accepts a
            // countdown of 0 to 59 seconds.
            db["Questions"]["q1"]["startTime"] = Now();
            db["Questions"]["q1"]["duration"] = "60";
        });
        game.ToMatches();
        string screen = game.Do("click OnOpenQuestionsMenu");
        Assert.Contains("Who will win the Winter Series?", screen);
        Assert.Matches(new Regex(@"\n[1-5]?\d s\n"), screen);
        // Selecting an option shows the submit button; submitting moves on to the next open
        // question.
        Assert.Contains("<SubmitQuestion>", game.Do("click SelectOption 2"));
        Assert.Contains("Will India score 30 in the powerplay?", game.Do("click SubmitQuestion"));
        game.Do("click SelectOption 2", "click SubmitQuestion");

        // The answered view shows each question with its points and status; q1 has no Answer yet,
        // so it is waiting for a result.
        screen = game.Do("click answeredButton");
        Assert.Contains("Who will win the Winter Series?\nPoints:\n10\nWaiting for result", screen);
        Assert.Contains("<SelectOption> (disabled) [ ] | (check) | Australia", screen);
        screen = game.Do("click nextButton");
        Assert.Contains("Which side won the last series?\nPoints:\n10\nNot Answered", screen);
        Assert.Contains("<SelectOption> (disabled) [x] | England", screen);
        Assert.Contains("Will India score 30 in the powerplay?\nPoints:\n5\nIncorrect", game.Do("click nextButton"));
        Assert.Contains("Which side won the last series?", game.Do("click prevButton"));

        // Setting q1's Answer to b, the option that was picked, is expected to add its 10 points
        // to the general score once the wait lets the game reread the file.
        game.Save(db => db["Questions"]["q1"]["Answer"] = "b");
        Assert.Contains("Who will top-score for India?", game.Do("wait 1"));
        Assert.Equal(10, game.Score("general"));
        // Writing a Score for q1 and reloading must not add the points again, so the general score
        // stays 10.
        game.Save(db => db["Questions"]["q1"]["Score"] = "10");
        Assert.Contains("Who will win the Winter Series?\nPoints:\n10\nCorrect", game.Do("wait 1", "click answeredButton"));
        Assert.Equal(10, game.Score("general"));
    }

    [Fact]
    public void AQuestionExpiresByTheServersTime()
    {
        using var game = new Game(db =>
        {
            // With 40 of its 60 seconds already gone, q1 must leave the current list within a
            // 15-second wait and then appear among the answered questions.
            db["Questions"]["q1"]["startTime"] = Now(40);
            db["Questions"]["q1"]["duration"] = "60";
        });
        game.ToMatches();
        Assert.Contains("Who will win the Winter Series?", game.Do("click OnOpenQuestionsMenu", "click currentButton"));
        string screen = game.Do("wait 15");
        Assert.DoesNotContain("Who will win the Winter Series?", screen);
        Assert.Contains("Who will win the Winter Series?\nPoints:\n10\nWaiting for result", game.Do("click answeredButton", "click nextButton"));
    }

    [Fact]
    public void InAMatchOnlyThatMatchsQuestionsShow()
    {
        using var game = new Game();
        game.ToMatches();
        // Inside a match only that match's questions are listed, and its answered tab holds none
        // of the general ones.
        string screen = game.Do("click SelectMatch 1", "click Close", "click OnOpenQuestionsMenu");
        Assert.Contains("Will India score 30 in the powerplay?", screen);
        Assert.DoesNotContain("Who will win the Winter Series?", screen);
        screen = game.Do("click answeredButton");
        Assert.DoesNotContain("Which side won the last series?", screen);
        Assert.Contains("No questions right now.", screen);
    }

    [Fact]
    public void APushedQuestionOpensOnceLoadingEnds()
    {
        using var game = new Game();
        // The notification arrives before login and opens its question only once the match list
        // has loaded; after that question is closed, a second notification for q1 does not bring
        // the button back.
        game.Do("notify question q3");
        string screen = game.ToMatches();
        Assert.Contains("Who will top-score for India?", screen);
        Assert.Contains("<TurnAnsweredQuestionsTabOff>", screen);
        screen = game.Do("click TurnAnsweredQuestionsTabOff", "notify question q1", "wait 2");
        Assert.DoesNotContain("<TurnAnsweredQuestionsTabOff>", screen);
    }
}
