/*
 * A serializable record of a match id with two name strings.
 */
namespace Assets.Scripts.Models
{
    [System.Serializable]
    public class MatchShortData
    {
        public string matchID;
        public string relatedName;
        public string shortName;
    }
}
