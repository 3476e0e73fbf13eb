/*
 * Checks the outbound links, the how-to-play pages, the gameplay viewport camera and the rules
 * match play rests on: points per outcome, how feed runs become scoring keys, result banners,
 * commentary windowing, and how stored predictions are replaced and pruned. Most tests run through
 * Game and Do. The commentary test instead builds a bare component on new game objects and calls
 * it directly, resetting Engine itself before and after.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The links, the how-to-play pages and the viewport, and the rules that match play rests on.</summary>
public class RuleTests
{
    [Fact]
    public void LinksHowToPlayPlatformTextAndViewport()
    {
        using var game = new Game();
        Assert.Contains("Get it on Google Play", game.Screen);
        Assert.Contains("** Opened https://www.broadcaster.example/privacy-policy-and-tos", game.Do("click OpenPrivacy"));
        game.ToMatches();
        Assert.Contains("** Opened https://www.sportschannel.example/luckydraw", game.Do("click OpenLuckyDraw"));
        // Reopening how-to-play starts again at page one, not at the page last viewed.
        Assert.Contains("2. Predict each ball", game.Do("click HowToPlay", "click NextPage"));
        string screen = game.Do("click Close", "click HowToPlay");
        Assert.Contains("1. Pick a match", screen);
        Assert.DoesNotContain("2. Predict each ball", screen);

        // The viewport camera is found among the engine's root objects; it is off on the list and
        // turned on, with its rect and size set, when a match opens.
        Camera viewport = Engine.Roots.Single(o => o.name == "viewportCamera").GetComponent<Camera>();
        Assert.False(viewport.enabled);
        game.Do("click Close", "click SelectMatch 1");
        Assert.True(viewport.enabled);
        // Rounded to three decimals so the float rect can be compared with exact values.
        Assert.Equal(new[] { 0.1f, 0.6f, 0.8f, 0.3f }, new[] { viewport.rect.x, viewport.rect.y, viewport.rect.width, viewport.rect.height }.Select(v => (float)Math.Round(v, 3)));
        Assert.Equal(0.3f, viewport.orthographicSize, 3);
    }

    [Fact]
    public void PointsFollowTheDatabasesCriteria()
    {
        using var game = new Game();
        game.ToMatches();
        // A pick equal to the outcome earns the criteria points: W 12, 6 8, 4 5, 2 3, 1 2, and 0
        // or a dot 1 each; a mismatch, two empty strings or a null pick earn 0.
        Assert.Equal(new[] { 12, 8, 5, 3, 2, 1, 1 }, new[] { "W", "6", "4", "2", "1", "0", "." }.Select(o => Constants.CalculatePoints(o, o)));
        Assert.Equal(0, Constants.CalculatePoints("4", "6"));
        Assert.Equal(0, Constants.CalculatePoints("", ""));
        Assert.Equal(0, Constants.CalculatePoints(null, "4"));
    }

    [Fact]
    public void LiveFeedRunsBecomeTheScoringKeys()
    {
        // Run values 5 and 3 and extra wickets are put on feed balls, and the asserted commentary
        // holds only keys CalculatePoints knows, checking how feed values are turned into those
        // keys.
        using var game = new Game(db =>
        {
            var match = db["roanuz-cricket"]["recent-matches"]["m2"];
            match["balls"]["b1"]["runs"] = "5";
            match["balls"]["b2"]["runs"] = "3";
            match["balls"]["b4"]["wicket"] = "aus_2";
            match["now"]["last_ball"]["wicket"] = "aus_2";
        });
        game.ToMatches();
        var commentary = LiveDB.instance.liveJson.matches.Single(m => m.matchID == "m2").commentary;
        Assert.Equal(new[] { "W", "4", "2", "6", "W" }, commentary.Select(c => c.score));
    }

    [Fact]
    public void MatchResultsByRunsByWicketsAbandonedAndNoResult()
    {
        // Three completed copies of m3 cover a win by wickets, a feed entry with no now section,
        // shown as abandoned, and a no-result.
        using var game = new Game(db =>
        {
            AddCompleted(db, "m5", m => { m["winner_team"] = "b"; m["result_by"] = "wickets"; m["innings"]["b_1"]["wickets"] = "3"; });
            // Parent is the JProperty holding now, so removing it drops the whole property from
            // the cloned match.
            AddCompleted(db, "m6", m => m["now"].Parent.Remove());
            AddCompleted(db, "m7", m => { m["winner_team"] = ""; m["result_by"] = "no_result"; });
        });
        game.ToMatches();
        PlayerPrefs.SetInt("tutorialTaken", 2);
        Assert.Contains("New Zealand Won the Match by | 22 Runs | Man of the Match | Tom Walker", Open("m3"));
        Assert.Contains("South Africa Won the Match by | 7 Wickets", Open("m5"));
        Assert.Contains("Match\nAbandoned", Open("m6"));
        Assert.Contains("No Result", Open("m7"));
        // The live match shows its commentary outcomes while the abandoned one shows none.
        Assert.Contains("0 | 6 | 4", Open("m2"));
        Assert.DoesNotContain("0 | 6 | 4", Open("m6"));
    }

    /// <summary>
    /// Copies m3's schedule, live feed and prize under a new id, applying edit to the feed copy
    /// before it is stored; the prize copy is keyed p plus the id and points at the new match.
    /// </summary>
    static void AddCompleted(JObject db, string id, Action<JToken> edit)
    {
        db["MatchSchedule"][id] = db["MatchSchedule"]["m3"].DeepClone();
        db["MatchSchedule"][id]["key"] = id;
        var live = db["roanuz-cricket"]["recent-matches"]["m3"].DeepClone();
        edit(live);
        db["roanuz-cricket"]["recent-matches"][id] = live;
        db["Prize"]["p" + id] = db["Prize"]["p3"].DeepClone();
        db["Prize"]["p" + id]["matchID"] = id;
    }

    static string Open(string matchID)
    {
        // Opens the match through the controller inside Engine.Run instead of a click, reads the
        // screen, then leaves through the back handler so the next call starts from the list
        // again.
        Engine.Run(() => MatchSelectionController.instance.StartMatch(matchID));
        string screen = Player.Screen();
        Engine.Run(GamePlayManager.instance.OnBackButtonPress);
        return screen;
    }

    [Fact]
    public void CommentaryShowsAtMostThreeBallsAfterTheStart()
    {
        // No Game is built here, so Engine is reset before and again at the end to leave no
        // objects behind for the next test.
        Engine.Reset();
        var section = new GameObject("commentary").AddComponent<GameplayCommentry>();
        section.ballcomments = Enumerable.Range(0, 3).Select(i => new GameObject("c").AddComponent<Text>()).ToArray();
        section.ballOutcomes = Enumerable.Range(0, 3).Select(i => new GameObject("o").AddComponent<Text>()).ToArray();
        // Twelve balls, six per over, with over 1 or 2 and ball 1 to 6, and comment and outcome
        // taken from the index.
        var balls = Enumerable.Range(0, 12).Select(i => new BallDetail { overNo = i / 6 + 1, ballNo = i % 6 + 1, commentry = "c" + i, outcome = "" + i }).ToArray();
        string Shown() => string.Join(",", section.ballcomments.Concat(section.ballOutcomes).Select(t => t.text));

        // Start 0 and end 10 fill the three slots with indexes 8 to 10; index 8 is over 2 ball 3
        // and shows as 1.3.
        section.UpdateCommentry(balls, 0, 10);
        Assert.Equal("1.3 - c8,1.4 - c9,1.5 - c10,8,9,10", Shown());
        // From 4 to 5 only index 5 is shown, over 1 ball 6 displayed as 0.6, and the other slots
        // are cleared.
        section.UpdateCommentry(balls, 4, 5);
        Assert.Equal("0.6 - c5,,,5,,", Shown());
        // Equal start and end leave nothing to show, so every slot is emptied.
        section.UpdateCommentry(balls, 5, 5);
        Assert.Equal(",,,,,", Shown());
        Engine.Reset();
    }

    [Fact]
    public void StoredPredictionsAreUpdatedInPlaceAndUnlistedMatchesDropped()
    {
        using var game = new Game();
        game.ToMatches();
        var handler = DS.DataServiceHandler.instance;
        // A second write for the same match, innings, over and ball replaces the first instead of
        // adding a row, which is why the count is 2 with the gone entry.
        handler.UpdateBallEntry(new BallDetail { matchID = "m2", innings = 1, overNo = 4, ballNo = 2, userSelection = "6", outcome = "" });
        handler.UpdateBallEntry(new BallDetail { matchID = "m2", innings = 1, overNo = 4, ballNo = 2, userSelection = "W", outcome = "W" });
        handler.UpdateBallEntry(new BallDetail { matchID = "gone", innings = 1, overNo = 1, ballNo = 1, userSelection = "1", outcome = "" });
        Assert.Equal(2, handler.ballEntriesInDB.Count);
        // After the restart the match gone is not in the list, so loading drops its row and only
        // m2 remains, holding the later values.
        game.Restart();
        game.Do("wait 3");
        var row = DS.DataServiceHandler.instance.ballEntriesInDB.Single();
        Assert.Equal(("m2", "3.2", "W", "W"), (row.matchID, row.overBall, row.outcome, row.userSelection));
    }
}
