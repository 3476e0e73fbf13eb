/*
 * Displays one match as a UI card. A controller passes in a MatchJson, and the card fills the two
 * flags, team names, venue, date and a colored status label from it, with flag sprites looked up
 * in LiveDB by team ID. The card keeps the match ID so that SelectMatch can hand it back to
 * MatchSelectionController, which decides whether the match can be opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchCard : MonoBehaviour
{
    public ImageURL flag1;
    public Text name1;
    public ImageURL flag2;
    public Text name2;
    public Text timeText;
    public Text locationText;
    public Text statusText;
    /// <summary>
    /// Holds the ID from the most recent UpdateMatch call, and SelectMatch sends exactly this
    /// value.
    /// </summary>
    public string matchID;

    public void UpdateMatch(MatchJson match)
    {
        // Reads teams[0] and teams[1], so each match needs at least two teams or indexing throws
        // before any text is set.
        flag1.UpdateImageBySprite(LiveDB.instance.GetFlag(match.teams[0].teamID));
        flag2.UpdateImageBySprite(LiveDB.instance.GetFlag(match.teams[1].teamID));
        name1.text = match.teams[0].name;
        name2.text = match.teams[1].name;
        locationText.text = match.groundName;
        matchID = match.matchID;
        timeText.text = match.date;
        // The raw status is only a first write, because every branch of the switch below, default
        // included, replaces it with a readable label and a color.
        statusText.text = match.status;
        // Matching is exact and case-sensitive. For example, "rain_delay" becomes a red "Rain
        // Delay" and "in_play" a green "In play". Green mostly marks play that is running or about
        // to run. Red mostly marks stoppages, finished matches and matches not yet started.
        switch (match.status)
        {
            case "notstarted":
                statusText.color = Color.red;
                statusText.text = "Not started";
                break;
                
            case "completed":
                statusText.color = Color.blue;
                statusText.text = "Completed";
                break;

            case "started":
                statusText.color = Color.green;
                statusText.text = "Started";
                break;

            case "scheduled":
                statusText.color = Color.green;
                statusText.text = "Scheduled";
                break;

            case "pre_match":
                statusText.color = Color.green;
                statusText.text = "Pre match";
                break;

            case "in_play":
                statusText.color = Color.green;
                statusText.text = "In play";
                break;

            case "drinks_break":
                statusText.color = Color.green;
                statusText.text = "Drinks Break";
                break;

            case "lunch_break":
                statusText.color = Color.red;
                statusText.text = "Lunch Break";
                break;

            case "innings_break":
                statusText.color = Color.red;
                statusText.text = "Innings Break";
                break;

            case "strategic_timeout":
                statusText.color = Color.red;
                statusText.text = "Strategic Timeout";
                break;

            case "stumps":
                statusText.color = Color.red;
                statusText.text = "Stumps";
                break;

            case "rain_delay":
                statusText.color = Color.red;
                statusText.text = "Rain Delay";
                break;

            case "bad_light":
                statusText.color = Color.red;
                statusText.text = "Bad Light";
                break;

            case "crowd_trouble":
                statusText.color = Color.green;
                statusText.text = "Crowd Trouble";
                break;

            case "bad_pitch_condition":
                statusText.color = Color.red;
                statusText.text = "Bad Pitch Condition";
                break;

            case "result":
                statusText.color = Color.red;
                statusText.text = "Result";
                break;
                
            case "abandoned":
                statusText.color = Color.red;
                statusText.text = "Abandoned";
                break;
                
            case "canceled":
                statusText.color = Color.red;
                statusText.text = "Canceled";
                break;
                
            case "floodlight_failure":
                statusText.color = Color.red;
                statusText.text = "Floodlight Failure";
                break;
                
            case "play_suspended_unknown":
                statusText.color = Color.red;
                statusText.text = "Play Suspended";
                break;
                
            case "start_delayed":
                statusText.color = Color.red;
                statusText.text = "Start Delayed";
                break;

            case "ball_change":
                statusText.color = Color.green;
                statusText.text = "Ball Change";
                break;

            case "player_injured":
                statusText.color = Color.green;
                statusText.text = "Player Injured";
                break;

            // Any status not listed above, including a listed one in different casing such as
            // "IN_PLAY", is shown as a green "Started".
            default:
                statusText.color = Color.green;
                statusText.text = "Started";
                break;
        }
    }

    /// <summary>
    /// Does no lookup itself. The controller searches LiveDB's current match list for this ID.
    /// </summary>
    public void SelectMatch()
    {
        MatchSelectionController.instance.StartMatch(matchID);
    }
}
