/*
 * Builds the match list screen and reacts to a chosen match. TakeJsonUpdate resizes a pool of
 * MatchCard objects to the number of matches in the feed and refills them by index. When a card
 * reports a selection, StartMatch finds the match in LiveDB by ID. Depending on its status, it
 * shows a message, switches to the gameplay screen, or does nothing. Awake must run before any
 * card calls in, because cards reach this object through the static instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Firebase.Analytics;

public class MatchSelectionController : MonoBehaviour
{
    public GameObject matchCardPrefab;
    public GameObject parentContent;
    private string jsonData;
    public PrizeSuccessfulPopup generalPopup;

    public GameObject loading;
    public GameObject gameplayScreen;

    /// <summary>
    /// Set in Awake, so the most recently awakened controller is the one that cards reach.
    /// </summary>
    public static MatchSelectionController instance;

    private List<MatchCard> matchCards;
    /// <summary>
    /// While any of these objects is active in the hierarchy, Escape does not quit the app.
    /// </summary>
    public GameObject[] allCheckObjs;

    private void Awake()
    {
        instance = this;
        matchCards = new List<MatchCard>();
    }

    // Start is called before the first frame update
    private void Start()
    {
        
    }

    public void StartMatch(string matchID)
    {
        FirebaseAnalytics.LogEvent("MatchSelectionEvent", "MatchSelected", matchID);
        
        SoundManager.instance.PlaySound(0);
        // Scans the whole list without stopping early, so a duplicated ID would act once per copy.
        foreach(MatchJson match in LiveDB.instance.liveJson.matches)
        {
            if(match.matchID == matchID)
            {
                Debug.Log(match.status);
                // Statuses listed below with no action leave the screen unchanged. Any status not
                // listed opens gameplay, as a live match does.
                switch (match.status)
                {
                    case "notstarted":
                        generalPopup.ShowMessage("This match will start on\n" + match.date);
                        break;

                    // Opening gameplay activates that screen, hands the ID to the gameplay
                    // manager, then hides this list.
                    case "completed":
                        gameplayScreen.SetActive(true);
                        LiveDB.instance.gameplayManager.AssignState(matchID);
                        gameObject.SetActive(false);
                        break;
                        
                    case "scheduled":
                    case "pre_match":
                    case "in_play":
                    case "drinks_break":
                    case "crowd_trouble":
                    case "ball_change":
                    case "player_injured":
                        gameplayScreen.SetActive(true);
                        LiveDB.instance.gameplayManager.AssignState(matchID);
                        gameObject.SetActive(false);
                        break;
                    
                    
                    case "innings_break":
                        generalPopup.ShowMessage("Second innings has not started yet!");
                        break;
                        
                    case "lunch_break":
                    case "strategic_timeout":
                    case "stumps":
                    case "rain_delay":
                    case "bad_light":
                    case "bad_pitch_condition":
                    case "result":
                    case "abandoned":
                    case "canceled":
                    case "floodlight_failure":
                    case "start_delayed":
                    case "play_suspended_unknown":
                        break;
                    
                    default:
                        gameplayScreen.SetActive(true);
                        LiveDB.instance.gameplayManager.AssignState(matchID);
                        gameObject.SetActive(false);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Cards are paired with matches by position, so card i always shows matches[i] after this
    /// call.
    /// </summary>
    public void TakeJsonUpdate(LiveJson liveJson)
    {
        SetMatchCardSize(liveJson.matches.Count);
        for(int i = 0; i < liveJson.matches.Count; i++)
        {
            matchCards[i].UpdateMatch(liveJson.matches[i]);
        }

        // Only after the first fill does the loading splash get permission to hide itself.
        loading.GetComponent<SplashLoading>().autoDisable = true;
    }

    /// <summary>
    /// Grows by instantiating new cards, and shrinks by destroying cards taken from the front of
    /// the list. With 5 cards and 3 matches, two cards are destroyed. Which ones does not matter,
    /// since TakeJsonUpdate rewrites every remaining card.
    /// </summary>
    private void SetMatchCardSize(int newSize)
    {
        int currentSize = matchCards.Count();
        if (newSize == currentSize)
        {
            return;
        }
        else
        {
            if (newSize > currentSize)
            {
                for(int i = 0; i < (newSize - currentSize); i++)
                {
                    matchCards.Add(GetAMatchCard());
                }
                return;
            }

            if (newSize < currentSize)
            {
                for (int i = 0; i < (currentSize - newSize); i++)
                {
                    MatchCard lastCard = matchCards[0];
                    matchCards.Remove(lastCard);
                    Destroy(lastCard.gameObject);
                }
                return;
            }
        }
        Debug.LogError("Impossible thing happened");
    }

    private MatchCard GetAMatchCard()
    {
        GameObject go = Instantiate(matchCardPrefab, parentContent.transform);
        return go.GetComponent<MatchCard>();
    }

    /// <summary>
    /// Returns on the first active guard object, so Escape only quits when no guard object is
    /// active.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < allCheckObjs.Length; i++)
        {
            if (allCheckObjs[i].activeInHierarchy)
            {
                return;
            }
        }
        
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
