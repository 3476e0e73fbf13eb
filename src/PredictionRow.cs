/*
 * One selectable prediction row for a single ball. UpdateBall stores the ball and labels it;
 * HandleClick writes the tapped choice onto that ball, sends it to the game play manager and plays
 * sound 0. Both then redraw through UpdateDisplay, which highlights the cell for the stored
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class PredictionRow : MonoBehaviour
{
    public Text ballNoText;
    public PredictionElement[] elementsInOrder;
    /// <summary>
    /// Set by UpdateBall; HandleClick and UpdateDisplay read it, so UpdateBall must run first.
    /// </summary>
    BallDetail myBall;
    
    public void SetEnableState(bool isEnable){
        
        foreach(PredictionElement ele in elementsInOrder){
            if(!isEnable){
                ele.UpdateStatus(false);   
            }
        }
    }

    public void UpdateBall(BallDetail newBall){
        myBall = newBall;
        // Shows the over number minus one, a dot, then the ball number: over 3, ball 4 reads 2.4.
        ballNoText.text = (newBall.overNo-1) + "." + newBall.ballNo;
        UpdateDisplay();
    }

    public void HandleClick(string pressedElement){
        myBall.userSelection = pressedElement;
        GamePlayManager.instance.UpdateBallUserSelection(myBall);
        SoundManager.instance.PlaySound(0);
        UpdateDisplay();
    }

    void UpdateDisplay(){
        // Clears all six cells first, so the array needs at least six entries.
        elementsInOrder[0].UpdateStatus(false);
        elementsInOrder[1].UpdateStatus(false);
        elementsInOrder[2].UpdateStatus(false);
        elementsInOrder[3].UpdateStatus(false);
        elementsInOrder[4].UpdateStatus(false);
        elementsInOrder[5].UpdateStatus(false);
        // Highlighting is skipped while the first cell's plain label is inactive.
        if(!elementsInOrder[0].simpleText.gameObject.activeSelf){
            return;
        }
        // Fixed mapping of selection to cell: W 0, 6 1, 4 2, 1 3, 2 4, 0 5; any other value, null
        // included, highlights nothing.
        switch(myBall.userSelection){
            case "W" :
             elementsInOrder[0].UpdateStatus(true);
             break ;
            case "6" :
             elementsInOrder[1].UpdateStatus(true);
             break ;
            case "4" :
             elementsInOrder[2].UpdateStatus(true);
             break ;
            case "1" :
             elementsInOrder[3].UpdateStatus(true);
             break ;
            case "2" :
             elementsInOrder[4].UpdateStatus(true);
             break ;
            case "0" :
             elementsInOrder[5].UpdateStatus(true);
             break ;
        
        }

    }

}
