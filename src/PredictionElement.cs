/*
 * Each choice button takes its GameObject name as its label and as the value it reports to the
 * PredictionRow on its parent when clicked; UpdateStatus swaps the selected and unselected
 * visuals.
 */
using UnityEngine;
using UnityEngine.UI;

public class PredictionElement : MonoBehaviour {

    private PredictionRow predictionRow;
    public Text simpleText;
    public Text boldText;

    public GameObject unSelected, selected;

    void Awake()
    {
        simpleText.text = gameObject.name;
        boldText.text = gameObject.name;
        predictionRow = this.transform.parent.GetComponent<PredictionRow>();
    }

    public void HandleClick()
    {
        predictionRow.HandleClick(gameObject.name);
    }

    public void UpdateStatus(bool isUserSelected)
    {
        selected.gameObject.SetActive(isUserSelected);
        unSelected.gameObject.SetActive(!isUserSelected);
    }
}
