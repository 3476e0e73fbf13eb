/*
 * Fills three commentary lines and three outcome texts from ball slots. One overload takes the
 * balls themselves and shows the last three, labelled by ball number. The other takes the whole
 * match array and an index range, and shows up to three balls ending at the last index, labelled
 * over.ball with a zero-based over.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayCommentry : MonoBehaviour {

    public Text[] ballcomments;
    public Text[] ballOutcomes;

    /// <summary>
    /// With fewer than three balls the unused lines are cleared; otherwise the final three balls
    /// are shown in order. Entries 0 to 2 of both text arrays are written, so each array needs at
    /// least three texts.
    /// </summary>
    public void UpdateCommentry(params BallDetail[] balls)
    {
        if (balls.Length < 3)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i<balls.Length)
                {
                    UpdateCommentText(ballcomments[i], balls[i].ballNo + " - " + balls[i].commentry);
                    UpdateCommentText(ballOutcomes[i], balls[i].outcome);
                }
                else
                {
                    UpdateCommentText(ballcomments[i],string.Empty);
                    UpdateCommentText(ballOutcomes[i],string.Empty);
                }
            }
        }
        else
        {
            int offset = (balls.Length - 3);
            for (int i = 0; i < 3; i++)
            {
                UpdateCommentText(ballcomments[i], balls[i+offset].ballNo + " - " + balls[i + offset].commentry);
                UpdateCommentText(ballOutcomes[i], balls[i + offset].outcome);
            }
        }
    }

    public void UpdateCommentry(BallDetail[] balls, int startIndex,int endIndex)
    {
        // Every text is cleared first, so any line the switch does not fill stays blank.
        for (int i = 0; i < ballcomments.Length; i++)
        {
            ballcomments[i].text = string.Empty;
            ballOutcomes[i].text = string.Empty;
        }

        // The window holds the balls after startIndex, up to and including endIndex, capped at
        // three. With startIndex 0 and endIndex 10, startIndex becomes 7, so slots 8, 9 and 10 are
        // shown. With endIndex 2, slots 1 and 2 are shown.
        startIndex = Mathf.Max(startIndex,endIndex-3);
        // A window larger than three cannot occur after the clamp; a negative one matches no case
        // and leaves the texts blank, as cleared above.
        switch(endIndex - startIndex)
        {
            // Equal indexes leave all lines empty.
            case 0:
                UpdateCommentText(ballcomments[0], string.Empty);
                UpdateCommentText(ballcomments[1],string.Empty);
                UpdateCommentText(ballcomments[2], string.Empty);
                UpdateCommentText(ballOutcomes[0], string.Empty);
                UpdateCommentText(ballOutcomes[1],string.Empty);
                UpdateCommentText(ballOutcomes[2],string.Empty);
                break;
            case 1:
                UpdateCommentText(ballcomments[0], (balls[1 + startIndex].overNo - 1) + "." + (balls[1 + startIndex].ballNo) + " - " + balls[1 + startIndex].commentry);
                UpdateCommentText(ballcomments[1], string.Empty);
                UpdateCommentText(ballcomments[2], string.Empty);
                UpdateCommentText(ballOutcomes[0], balls[1 + startIndex].outcome);
                UpdateCommentText(ballOutcomes[1], string.Empty);
                UpdateCommentText(ballOutcomes[2], string.Empty);
                break;
            case 2:
                UpdateCommentText(ballcomments[0], (balls[1 + startIndex].overNo - 1) + "." + (balls[1 + startIndex].ballNo) + " - " + balls[1 + startIndex].commentry);
                UpdateCommentText(ballcomments[1], (balls[2 + startIndex].overNo - 1) + "." + (balls[2 + startIndex].ballNo) + " - " + balls[2 + startIndex].commentry);
                UpdateCommentText(ballcomments[2], string.Empty);
                UpdateCommentText(ballOutcomes[0], balls[1 + startIndex].outcome);
                UpdateCommentText(ballOutcomes[1], balls[2 + startIndex].outcome);
                UpdateCommentText(ballOutcomes[2], string.Empty);
                break;
            case 3:
                UpdateCommentText(ballcomments[0], (balls[1 + startIndex].overNo - 1) + "." + (balls[1 + startIndex].ballNo) + " - " + balls[1 + startIndex].commentry);
                UpdateCommentText(ballcomments[1], (balls[2 + startIndex].overNo - 1) + "." + (balls[2 + startIndex].ballNo) + " - " + balls[2 + startIndex].commentry);
                UpdateCommentText(ballcomments[2], (balls[3 + startIndex].overNo - 1) + "." + (balls[3 + startIndex].ballNo) + " - " + balls[3 + startIndex].commentry);
                UpdateCommentText(ballOutcomes[0], balls[1 + startIndex].outcome);
                UpdateCommentText(ballOutcomes[1], balls[2 + startIndex].outcome);
                UpdateCommentText(ballOutcomes[2], balls[3 + startIndex].outcome);
                break;
        }
    }

    private void UpdateCommentText(Text applyOnText, string textToApply)
    {
        applyOnText.text = textToApply;
    }
}
