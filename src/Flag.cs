using UnityEngine;

namespace Assets.Scripts.MyCustomComponents
{
    /// <summary>
    /// A team's flag, set in the scene for each team id.
    /// </summary>
    [System.Serializable]
    public class Flag
    {
        public string teamID;
        public Sprite flag;
    }
}
