/*
 * Sets the texts of the result panel: the winner, the margin and the player of the match, or a
 * single message when there is no result.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayMatchResults : MonoBehaviour {

    public Text winningTeamText;
    public Text resultsText;
    public Text manOfTheMatchHeaderText;
    public Text manOfTheMatchText;
    public Text noResultText;

    public void UpdateWinningTeam(string winningTeam)
    {
        winningTeamText.text = winningTeam+" Won the Match by";
    }

    public void UpdateResults(string results)
    {
        resultsText.text = results;
    }

    public void UpdateManOfTheMatch(string manOfTheMatch)
    {
        manOfTheMatchText.text = manOfTheMatch;
    }

    public void SetMatchDrawMessage(string message)
    {
        noResultText.text = message;
    }

    /// <summary>
    /// true shows only the message text; false hides it and shows the winner, margin and player
    /// texts instead.
    /// </summary>
    public void SetNoResultTextOnOff(bool value)
    {
        noResultText.gameObject.SetActive(value);
        manOfTheMatchText.gameObject.SetActive(!value);
        manOfTheMatchHeaderText.gameObject.SetActive(!value);

        winningTeamText.gameObject.SetActive(!value);
        resultsText.gameObject.SetActive(!value);
    }
}
