/*
 * Covers start-up up to login: the version check against the database, the no-internet dialog and
 * its retry, device sign-in merging server and local scores, the sign-in and time popups, and the
 * email login, register and forgot-password forms with their validation and server refusals.
 * Pointing GAME_WEB_BASE at a path the test server does not serve makes requests fail, which
 * drives each form's network-problem message.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Version check, device sign-in, email login, register, forgot password.</summary>
public class StartTests
{
    [Fact]
    public void UpToDateVersionGoesOnToLogin()
    {
        using var game = new Game();
        Assert.Contains("<loginButton>", game.Screen);
    }

    [Fact]
    public void NewerVersionShowsUpdateDialogWhoseButtonOpensTheStoreAndQuits()
    {
        // A current version above the app's own in the database brings up the update dialog.
        using var game = new Game(db => db["Versions"]["Android"]["currentVersion"] = 1.1);
        Assert.Contains("A new version is available", game.Screen);
        game.Do("click Open");
        Assert.Contains("** Opened market://details?id=com.example.cricfun", game.Screen);
        Assert.Contains("** Application quit", game.Screen);
    }

    [Fact]
    public void NoInternetOrNoDatabaseAnswerShowsInternetDialogWhoseRetryReloads()
    {
        using var game = new Game(start: false);
        // The unreachable network is checked first; then an unparsable database file must give the
        // same dialog, and a fresh Save lets the retry reach login.
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.Contains("No internet connection", Player.Start());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        System.IO.File.WriteAllText(System.IO.Path.Combine(game.Dir, "database.json"), "{ broken");
        Assert.Contains("No internet connection", game.Do("click ReLoadScene"));
        game.Save();
        Assert.Contains("<loginButton>", game.Do("click ReLoadScene"));
    }

    [Fact]
    public void DeviceSignInFetchesScoresAndRaisesLowerLocalScore()
    {
        using var game = new Game(start: false);
        // Seeded before the start so sign-in fetches them; the higher of server and local wins per
        // match, so m2 takes 30 from the server and m3 keeps the local 9.
        game.Web.Scores[Game.Device] = new System.Collections.Concurrent.ConcurrentDictionary<string, int> { ["m2"] = 30, ["m3"] = 2 };
        PlayerPrefs.SetInt("Scorem3", 9);
        Assert.Contains("<loginButton>", Player.Start());
        Assert.Equal(30, game.Score("m2"));
        Assert.Equal(9, game.Score("m3"));
        Assert.True(TimeManager.instance.worldTime > 1700000000000);
    }

    [Fact]
    public void FailedSignInAndTimeShowTheirPopupsWhoseRetriesTryAgain()
    {
        // With no web server both sign-in and the time request fail; each popup's retry must
        // succeed once the server is up.
        using var game = new Game(web: false);
        Assert.Contains("Could not sign in.", game.Screen);
        Assert.Contains("Could not get the time.", game.Screen);
        game.StartWeb();
        game.Do("click SendTimeRequest");
        Assert.DoesNotContain("Could not get the time.", game.Screen);
        Assert.True(TimeManager.instance.worldTime > 1700000000000);
        Assert.Contains("<loginButton>", game.Do("click SendLoginRequest"));
    }

    [Fact]
    public void EmailLoginRefusesBadInputAndWrongPassword()
    {
        using var game = new Game();
        game.Web.Accounts["fan@example.com"] = new() { ["Email"] = "fan@example.com", ["Password"] = "pass1" };
        // An empty email, a partial one, a 3-character password and a wrong password each give
        // their own message, and nothing is saved under username.
        Assert.Contains("* Enter valid email address (red)", game.Do("click loginButton"));
        Assert.Contains("* Enter valid email address", game.Do("type emailField fan@", "click loginButton"));
        Assert.Contains("* Enter password min 4 characters", game.Do("type emailField fan@example.com", "type pwdField abc", "click loginButton"));
        Assert.Contains("* Invalid email or password", game.Do("type emailField fan@example.com", "type pwdField wrong", "click loginButton"));
        Assert.False(PlayerPrefs.HasKey("username"));
        System.Environment.SetEnvironmentVariable("GAME_WEB_BASE", game.Url + "gone"); // answers 404 with no body
        // After the failure the login button must be back and the wait message gone.
        string screen = game.Do("type emailField fan@example.com", "type pwdField pass1", "click loginButton");
        Assert.Contains("* network problem", screen);
        Assert.Contains("<loginButton>", screen);
        Assert.DoesNotContain("Please wait", screen);
    }

    [Fact]
    public void EmailLoginSavesTheLoginAndTheNextStartLogsInByItself()
    {
        using var game = new Game();
        Assert.Contains("Matches", game.ToMatches());
        // A successful login stores the username, so the next start logs in without the form.
        Assert.Equal("fan@example.com", PlayerPrefs.GetString("username"));
        Assert.Contains("Matches", game.Restart());

        // Changing the password on the server makes the automatic login fail; the form comes back
        // and no password is kept in the prefs.
        game.Web.Accounts["fan@example.com"]["Password"] = "changed";
        Assert.Contains("* Invalid email or password", game.Restart());
        Assert.Contains("<loginButton>", game.Screen);
        Assert.False(PlayerPrefs.HasKey("password"));
    }

    [Fact]
    public void RegisterListsEachMissingField()
    {
        using var game = new Game();
        // The first click opens the form and the second submits it empty, which lists every
        // missing field in this order.
        string screen = game.Do("click registerButton", "click registerButton");
        Assert.Contains("* Enter name\n* Enter valid email address\n* Enter password min 4 characters\n* Please certify as HCP\n* Enter code", screen);
        Assert.DoesNotContain("* Enter name", game.Do("click Close"));
        // Nothing reaches the server as an account.
        Assert.Empty(game.Web.Accounts);
    }

    [Fact]
    public void RegisterReturnsToLoginOrShowsTheServersRefusal()
    {
        using var game = new Game();
        string[] signUp = { "click registerButton", "type nameField Asha", "type emailField asha@example.com", "type mobileField 0300",
            "type pwdField secret", "type codeField EV1", "click certifyToggle", "click registerButton" };
        // The full sign-up registers the account with the typed password; running it again is
        // refused because the email already exists.
        Assert.Contains("Registration successful (green)", game.Do(signUp));
        Assert.Equal("secret", game.Web.Accounts["asha@example.com"]["Password"]);
        Assert.Contains("* Email already registered", game.Do(signUp));
        System.Environment.SetEnvironmentVariable("GAME_WEB_BASE", game.Url + "gone");
        string screen = game.Do("click registerButton");
        Assert.Contains("* network problem", screen);
        Assert.Contains("<registerButton>", screen);
    }

    [Fact]
    public void ForgotPasswordChecksTheEmailAndTheBackKeyReturns()
    {
        using var game = new Game();
        game.Web.Accounts["fan@example.com"] = new() { ["Email"] = "fan@example.com", ["Password"] = "pass1" };
        Assert.Contains("* Enter valid email address", game.Do("click forgotPasswordButton", "type emailField fan", "click requestButton"));
        Assert.Contains("* Email not registered", game.Do("type emailField nobody@example.com", "click requestButton"));
        // Escape goes back one screen at a time: from the forgot-password form to login, where the
        // form can be opened again.
        Assert.Contains("<requestButton>", game.Do("key Escape", "click forgotPasswordButton"));
        Assert.Contains("<loginButton>", game.Do("key Escape"));
        System.Environment.SetEnvironmentVariable("GAME_WEB_BASE", game.Url + "gone");
        Assert.Contains("* network problem", game.Do("click forgotPasswordButton", "type emailField fan@example.com", "click requestButton"));
        Assert.Contains("<requestButton>", game.Screen);
        // Restoring the base URL lets the same request succeed.
        System.Environment.SetEnvironmentVariable("GAME_WEB_BASE", game.Url);
        Assert.Contains("Check your email", game.Do("type emailField fan@example.com", "click requestButton"));
    }
}
