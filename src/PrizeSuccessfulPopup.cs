/*
 * Shows a popup with a message: either a lucky-draw confirmation naming a prize looked up by ID,
 * or any given text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrizeSuccessfulPopup : MonoBehaviour
{
    public Text messageText;
    public void ShowSuccessMessageFor(string prizeID)
    {
        // If no prize matches, the popup stays hidden and its text is unchanged.
        foreach (Prize prize in LiveDB.instance.allPrizes)
        {
            if (prize.prizeID == prizeID)
            {
                messageText.text = "Entered successfully in Lucky Draw for " + prize.prizeName;
                gameObject.SetActive(true);
            }
        }
    }

    public void ShowMessage(string newText)
    {
        messageText.text = newText;
        gameObject.SetActive(true);
    }
}
