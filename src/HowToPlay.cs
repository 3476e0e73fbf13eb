using UnityEngine;

public class HowToPlay : MonoBehaviour
{
    public GameObject page1;
    public GameObject page2;
    public GameObject page3;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Resets to the first page whenever the panel is hidden, so reopening it starts from page one.
    /// </summary>
    private void OnDisable()
    {
        page1.SetActive(true);
        page2.SetActive(false);
        page3.SetActive(false);
    }
}
