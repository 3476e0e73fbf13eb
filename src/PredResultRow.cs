/*
 * A result row for one ball: a ball number label and the choice cells in order. Each UpdateDisplay
 * overload sets the number and then marks cells by comparing their GameObject names with the
 * user's pick and, in the third form, the actual result.
 */
using UnityEngine;
using UnityEngine.UI;

public class PredResultRow : MonoBehaviour
{

    public Text ballNoText;
    public PredResultElement[]elementsInOrder;

    public void SetEnableState(bool isEnable){
        foreach(PredResultElement ele in elementsInOrder){
            // Only false has an effect, clearing every cell; true leaves the cells as they were.
            if(!isEnable){
                ele.UpdateStatus(false,false);
            }
        }
    }

    //without selection
    public void UpdateDisplay(string ballNo){
        ballNoText.text = ballNo;
        foreach(PredResultElement ele in elementsInOrder){
             ele.UpdateStatus(false,false);
        }

    }

    //with a user selection
    public void UpdateDisplay(string ballNo, string userSelection){
        ballNoText.text = ballNo;
        foreach(PredResultElement ele in elementsInOrder){
            // A pick that matches no cell name leaves every cell cleared.
            if(ele.gameObject.name == userSelection){
                ele.UpdateStatus(true,false);
            }else{
                ele.UpdateStatus(false,false);
            }
        }
    }

    //with a user selection and actual result
    public void UpdateDisplay(string ballNo, string userSelection, string actualResult){
        ballNoText.text = ballNo;
        // For example, pick "4" and result "4": the "4" cell gets the correct-and-picked look and
        // all others are cleared.
        if(userSelection == actualResult){
            foreach(PredResultElement ele in elementsInOrder){
                if(ele.gameObject.name == userSelection){
                    ele.UpdateStatus(true,true);
                }else{
                    ele.UpdateStatus(false,false);
                }
            }
        }else{
            // For example, pick "6" and result "W": the "6" cell shows picked but wrong, the "W"
            // cell shows correct but not picked.
            foreach(PredResultElement ele in elementsInOrder){
                if(ele.gameObject.name == userSelection){
                    ele.UpdateStatus(true,false);
                }else if(ele.gameObject.name == actualResult){
                    ele.UpdateStatus(false,true);
                }else{
                    ele.UpdateStatus(false,false);
                }   
            }
        }
    }


}
