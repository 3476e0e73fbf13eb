/*
 * One choice cell in a prediction result row, with plain and bold labels and marker objects for
 * correct and selected states. Awake copies the GameObject's name into both labels, and
 * PredResultRow picks cells by that same name. UpdateStatus takes whether the user picked this
 * cell and whether it is the actual outcome.
 */
using UnityEngine;
using UnityEngine.UI;

public class PredResultElement : MonoBehaviour
{
    public Text simpleText;
    public Text boldText;
    public GameObject correctSelected, correctNotSelected, selected;
    void Start(){
        
    }

    void Awake(){
        simpleText.text = gameObject.name;
        boldText.text = gameObject.name;
    }

    public void UpdateStatus(bool isUserSelection,bool isCorrectOption){
        // Four cases: correct and picked shows correctSelected and selected; correct but not
        // picked shows correctNotSelected; picked but wrong shows selected only; neither hides
        // every marker and the bold label, which is shown in the other three.
        if(isCorrectOption){
            if(isUserSelection){
                correctSelected.SetActive(true);
                correctNotSelected.SetActive(false);
                selected.SetActive(true);
                boldText.gameObject.SetActive(true);
                }else{
                correctSelected.SetActive(false);
                correctNotSelected.SetActive(true);
                selected.SetActive(false);
                boldText.gameObject.SetActive(true);
            }        
        }else{
            if(isUserSelection){
                correctSelected.SetActive(false);
                correctNotSelected.SetActive(false);
                selected.SetActive(true);
                boldText.gameObject.SetActive(true);
                }
            else{
                correctSelected.SetActive(false);
                correctNotSelected.SetActive(false);
                selected.SetActive(false);
                boldText.gameObject.SetActive(false);
            }
        }
        
    }

}
