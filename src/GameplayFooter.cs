/*
 * Shows the score against the next prize threshold as text and a fill bar, along with the prize
 * name and image; for example, 30 of 120 gives "30/120" and a fill of 0.25.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayFooter : MonoBehaviour {

	public ImageURL prizeImage;
    public Text scoreText;
    public Text subTitle;
    public Image fillImage;
    
    public void UpdateScores(int currScore, int totalScore, string prizeNamw)
    {
        scoreText.text = currScore + "/" + totalScore;
        fillImage.fillAmount = 1f*currScore/totalScore;
        this.subTitle.text = "Win " + prizeNamw;
    }

    public void UpdatePrize(string prizeURL)
    {
        prizeImage.UpdateImageByURL(prizeURL);
    }
    
}
