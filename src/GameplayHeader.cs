/*
 * Displays the two team names, flags, score details and date of a match card; TurnCardOff hides or
 * shows all of them together.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayHeader : MonoBehaviour {

	public Text team1Text;
	public Text team2Text;
	public ImageURL team1Image;
	public ImageURL team2Image;
	public Text team1Detail;
	public Text team2Detail;
	public Image timerImage;
    public Text dateTimeText;

	public void UpdateTeamName(string team1Name,string team2Name) 
    {
		team1Text.text = team1Name;
		team2Text.text = team2Name;
	}

    public void UpdateTeamFlags(Sprite team1Flag, Sprite team2Flag)
    {
        team1Image.UpdateImageBySprite(team1Flag);
        team2Image.UpdateImageBySprite(team2Flag);
    }

    /// <summary>
    /// Each description sits in parentheses at size 40 after its brief: "120/3" and "15.2" give
    /// "120/3 (15.2)" with the overs shown smaller. An empty description shows only the brief.
    /// </summary>
    public void UpdateTeamDetail(string team1Brief, string team1DetailDescription, string team2Brief, string team2DetailDescription)
    {
        if (team1DetailDescription.Length > 0)
        {
            team1Detail.text = team1Brief + " <size=" + 40 + ">(" + team1DetailDescription+")</size>";
        }
        else
        {
            team1Detail.text = team1Brief;
        }

        if (team2DetailDescription.Length > 0)
        {
            team2Detail.text = team2Brief + " <size=" + 40 + ">(" + team2DetailDescription + ")</size>";
        }
        else
        {
            team2Detail.text = team2Brief;
        }
    }

    /// <summary>
    /// true hides every card element, and false shows them again.
    /// </summary>
    public void TurnCardOff(bool turnOff)
    {
        team1Text.gameObject.SetActive(!turnOff);
        team2Text.gameObject.SetActive(!turnOff);
        team1Image.gameObject.SetActive(!turnOff);
        team2Image.gameObject.SetActive(!turnOff);
        team1Detail.gameObject.SetActive(!turnOff);
        team2Detail.gameObject.SetActive(!turnOff);
        dateTimeText.gameObject.SetActive(!turnOff);
        timerImage.gameObject.SetActive(!turnOff);
    }
}
