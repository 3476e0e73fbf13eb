/*
 * Drives the game through the Game harness to check the match list, a match's gameplay screen,
 * ball predictions and their scoring, the back key and prize entries. Each test builds a Game,
 * optionally editing the database JSON before it is first saved, logs in with ToMatches, then
 * sends text commands through Do and asserts on the rendered screen string. Live-feed changes are
 * made by rewriting the database file with Save or Ball and then issuing a wait, so the running
 * game rereads it. Several tests also read singletons such as LiveDB, DataServiceHandler and
 * ScoreSubmitter, and the web server's Scores and Entries, to check state the screen does not
 * show.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The match list, a match's screen, predictions, back, prizes.</summary>
public class MatchTests
{
    [Fact]
    public void MatchListKeepsTheDateWindowMergesTheLiveFeedSortsAndUpdates()
    {
        // Read once, so that the copied match's month and the guard on the Oldtown check use the
        // same clock reading.
        DateTime now = DateTime.UtcNow;
        using var game = new Game(db =>
        {
            // Clones match m1 as a new key m0 with a recognisable team name, dated day 1 of the
            // previous month, so the list is expected to leave it out as outside its date window.
            var old = (JObject)db["MatchSchedule"]["m1"].DeepClone();
            old["key"] = "m0";
            old["teams"]["a"]["name"] = "Oldtown";
            // In January this gives month 0, which is not a real month, so the Oldtown assertion
            // below is skipped when the month is 1.
            old["start_date"]["month"] = now.Month - 1;
            old["start_date"]["day"] = 1;
            db["MatchSchedule"]["m0"] = old;
        });
        string screen = game.ToMatches();
        // IndexOf returns -1 for a missing name, so requiring india >= 0 together with the strict
        // chain checks both that all three teams are present and that they appear in this order.
        int india = screen.IndexOf("India"), zealand = screen.IndexOf("New Zealand"), pakistan = screen.IndexOf("Pakistan");
        Assert.True(india >= 0 && india < zealand && zealand < pakistan);
        // Each status label is followed by its colour in parentheses; these three lines check one
        // row for each of in play, completed and not started.
        Assert.Contains("| Harbour Oval | In play (green)", screen);
        Assert.Contains("| Completed (blue)", screen);
        Assert.Contains("| 31 Dec 2026, 09:00 GMT | National Stadium | Not started (red)", screen);
        if (now.Month > 1) Assert.DoesNotContain("Oldtown", screen);
        // Both values come from the database the game loaded: the W criterion here matches the 12
        // points RuleTests expects for a correct W pick.
        Assert.Equal(12, Constants.scoreCriteriaW);
        Assert.Equal(5, LiveDB.instance.allPrizes.Count);

        // Changing status_overview while the game runs and then waiting one second checks that the
        // list refreshes from the feed and turns the snake_case value into title-cased words.
        game.Save(db => db["roanuz-cricket"]["recent-matches"]["m2"]["status_overview"] = "drinks_break");
        Assert.Contains("| Harbour Oval | Drinks Break (green)", game.Do("wait 1"));
    }

    [Fact]
    public void OpeningAMatchShowsThePopupUnlessItIsPlayable()
    {
        using var game = new Game(db =>
        {
            // Puts m3 into a started state at an innings break, so one list entry opens the
            // second-innings popup instead of the playable screen.
            db["roanuz-cricket"]["recent-matches"]["m3"]["status"] = "started";
            db["roanuz-cricket"]["recent-matches"]["m3"]["status_overview"] = "innings_break";
        });
        game.ToMatches();
        Assert.Contains("This match will start on\n31 Dec 2026, 09:00 GMT", game.Do("click SelectMatch 3"));
        Assert.Contains("Second innings has not started yet!", game.Do("click Close", "click SelectMatch 2"));
        // Each popup has to be closed before the next selection; the first entry opens the
        // gameplay screen, shown by the back button being present and the list's buttons being
        // gone.
        string screen = game.Do("click Close", "click SelectMatch 1");
        Assert.Contains("<OnBackButtonPress>", screen);
        Assert.DoesNotContain("<SelectMatch>", screen);
    }

    [Fact]
    public void GameplayScreenShowsScoresCommentaryRowsFooterAndAResult()
    {
        using var game = new Game();
        game.ToMatches();
        string screen = game.Do("click SelectMatch 1", "click Close");
        // Feed over numbers are one above the displayed ones, so the header, the last three
        // commentary lines with their outcomes, the prediction rows and the prize footer all show
        // overs counted from 0.
        Assert.Contains("(ind) | India | 18/1 <size=40>(2.3)</size> | (aus) | Australia | 29 Dec 2026, 09:00 GMT", screen);
        Assert.Contains("2.1 - Defended | 2.2 - Six and a no-ball | 2.3 - Driven through the covers for four | 0 | 6 | 4", screen);
        Assert.Contains("2.3 | W | 6 | 4 | 4 | (result) | 1 | 2 | 0\n2.4 | W | 6 | 4 | 1 | 2 | 0\n2.5\n<W> W\n", screen);
        Assert.Contains("2.6 | W | 6 | 4 | 1 | 2 | 0", screen);
        Assert.Contains("(image 120x80) | 0/10 | Win Cricket Bat", screen);

        // A completed match is expected to show its result banner and no W prediction button.
        screen = game.Do("click OnBackButtonPress", "click SelectMatch 2");
        Assert.Contains("New Zealand Won the Match by | 22 Runs | Man of the Match | Tom Walker", screen);
        Assert.DoesNotContain("<W>", screen);
    }

    [Fact]
    public void APredictionIsStoredSurvivesARestartAndScoresWhenTheBallArrivesInAMatchWithNoPrizes()
    {
        // Removing prizes p1 and p2 leaves m2 without a prize, so a correct pick plays the sound
        // and adds points but the footer shows no Win line.
        using var game = new Game(db => { ((JObject)db["Prize"]).Remove("p1"); ((JObject)db["Prize"]).Remove("p2"); });
        game.ToMatches();
        Assert.Contains("<4> 4 | (your pick)", game.Do("click SelectMatch 1", "click Close", "click 4"));
        // The pick is stored as a single entry keyed by match, innings and displayed over.ball.
        var row = DS.DataServiceHandler.instance.ballEntriesInDB.Single();
        Assert.Equal(("m2", 1, "2.5", "4"), (row.matchID, row.innings, row.overBall, row.userSelection));

        // After a restart the stored pick is loaded back, so ball 2.5 is still marked as the
        // user's pick.
        game.Restart();
        Assert.Contains("<4> 4 | (your pick)", game.Do("wait 3", "click SelectMatch 1"));
        // Ball(3, 4) is the ball displayed as 2.4; the pick on 2.5 is still open, so its row
        // stays.
        game.Ball(3, 4, "1");
        Assert.Contains("2.5 | W | 6 | 4 | 4 | (your pick) | 1 | 2 | 0", game.Do("wait 1"));
        // Ball(3, 5) with runs 4 is ball 2.5 and matches the pick 4, which is worth 5 points by
        // the criteria in RuleTests.
        game.Ball(3, 5, "4");
        string screen = game.Do("wait 1");
        Assert.Contains("** Sound rightGuess", screen);
        Assert.DoesNotContain("Win ", screen);
        Assert.Equal(5, game.Score("m2"));
        // The 5 points are kept locally and also sent to the server under the device id.
        Assert.Equal(5, game.Web.Scores[Game.Device]["m2"]);
        // After a further restart the score is still 5, so the pick that was already scored is not
        // counted a second time.
        game.Restart();
        game.Do("wait 3", "click SelectMatch 1");
        Assert.Equal(5, game.Score("m2"));
    }

    [Fact]
    public void BackClosesAnOverlayFirstThenSubmitsAHigherLocalScoreAndShowsTheGeneralQuestions()
    {
        using var game = new Game();
        game.ToMatches();
        // A local score of 7 is set and the server is stopped while the match opens; the server is
        // running again before Escape is pressed.
        PlayerPrefs.SetInt("Scorem2", 7);
        game.Web.Dispose();
        Assert.Contains("Predict the ball after next", game.Do("click SelectMatch 1"));
        game.StartWeb();
        // Escape first closes the overlay and stays on the gameplay screen, and by then the local
        // 7 has reached the server; only the back button returns to the list.
        string screen = game.Do("key Escape");
        Assert.DoesNotContain("Predict the ball after next", screen);
        Assert.Contains("<OnBackButtonPress>", screen);
        Assert.Equal(7, game.Web.Scores[Game.Device]["m2"]);
        Assert.Contains("<SelectMatch>", game.Do("click OnBackButtonPress"));
        Assert.Contains("Who will win the Winter Series?", game.Do("click OnOpenQuestionsMenu"));
    }

    [Fact]
    public void AfterAPrizeImageFailsTheNextPrizesImageShows()
    {
        // Prize p1 gets an image URL on an outside host, so its image fails to load.
        using var game = new Game(db => db["Prize"]["p1"]["imageURL"] = "https://cdn.example/prizes/bat", start: false);
        // start: false lets the server score of 8 be seeded before Player.Start, so device sign-in
        // fetches it.
        game.Web.Scores[Game.Device] = new ConcurrentDictionary<string, int> { ["m2"] = 8 };
        Player.Start();
        game.ToMatches();
        game.Do("click SelectMatch 1", "click Close", "click 4");
        game.Ball(3, 5, "4");
        string screen = game.Do("wait 1", "click Close", "click OnOpenQuestionsMenu", "click SelectOption 1", "click SubmitQuestion", "click answeredButton");
        // The correct pick lifts the score past p1's target, so the footer moves on to the next
        // prize, whose image must show even though p1's image failed.
        Assert.Contains("(image 120x80) | 18/40 | Win Signed Shirt", screen);
    }

    [Fact]
    public void ReachingAPrizeEntersTheLuckyDrawAndTheTournamentButtonEntersItsPrize()
    {
        using var game = new Game(db => ((JObject)db["Prize"]).Remove("p2"), start: false);
        game.Web.Scores[Game.Device] = new ConcurrentDictionary<string, int> { ["m2"] = 8 };
        Player.Start();
        game.ToMatches();
        // A pick on an earlier over's sixth ball, already played, adds nothing when the match opens.
        DS.DataServiceHandler.instance.UpdateBallEntry(new BallDetail { matchID = "m2", innings = 1, overNo = 2, ballNo = 6, userSelection = "1" });
        game.Do("click SelectMatch 1", "click Close", "click 4");
        // Ball 2.4 arrives with no pick on it; ball 2.5 then matches the pick of 4 and raises 8 to
        // 13, past the 10 that the Cricket Bat needs.
        game.Ball(3, 4, "1");
        game.Do("wait 1");
        game.Ball(3, 5, "4");
        Assert.Contains("Entered successfully in Lucky Draw for Cricket Bat", game.Do("wait 1"));
        // The lucky-draw entry is posted in the background, so the wait gives the request time to
        // reach the server before Entries is read.
        game.Do("wait 3");
        var entry = game.Web.Entries.Single();
        Assert.Equal(("/webApi/v1/luckyDraw", "m2", "p1", Game.Device, "fan@example.com"), (entry["path"], entry["matchID"], entry["prizeID"], entry["userID"], entry["Email"]));
        // After ball 2.6 the footer still shows 13 of 10 for the Cricket Bat.
        game.Ball(3, 6, "0");
        Assert.Contains("| 13/10 | Win Cricket Bat", game.Do("click Close", "wait 1"));
        // A later ball must not enter the same prize again, so the server still holds one entry.
        game.Ball(4, 1, "0");
        Assert.DoesNotContain("Entered successfully", game.Do("wait 3"));
        Assert.Single(game.Web.Entries);

        // The tournament prize is entered from the match list's SubmitPrize button and is posted
        // to its own path with prize t1.
        Assert.Contains("Entered successfully in Lucky Draw for Final Trip", game.Do("click Close", "click OnBackButtonPress", "click SubmitPrize"));
        game.Do("wait 3");
        Assert.Contains(game.Web.Entries, e => e["path"] == "/webApi/v1/tournament" && e["prizeID"] == "t1");
    }
}
