using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite4Unity3d;
using UnityEngine;

namespace DS
{
    /// <summary>
    /// One ball's prediction: f2 the match id, f3 the innings, f5 "over.ball" with the over
    /// counted from 0, f6 the outcome, f7 the player's selection.
    /// </summary>
    public class BallEntryDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int f1 { get; set; }
        public string f2 { get; set; }
        public int f3 { get; set; }
        public string f5 { get; set; }
        public string f6 { get; set; }
        public string f7 { get; set; }
    }

    /// <summary>
    /// The player's ball predictions, kept in SQLite in the persistent folder.
    /// </summary>
    public class DataServiceHandler : MonoBehaviour
    {
        public static DataServiceHandler instance;

        SQLite.SQLiteConnection connection;

        public List<BallEntryDB> ballEntriesInDB
        {
            get { return connection.Table<BallEntryDB>().ToList(); }
        }

        void Awake()
        {
            instance = this;
            string dbPath = Path.Combine(Application.persistentDataPath, "predictions.db");
            connection = new SQLite.SQLiteConnection(dbPath, (SQLite.SQLiteOpenFlags)(SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create));
            connection.CreateTable<BallEntryDB>();
        }

        void OnDestroy()
        {
            connection.Close();
        }

        public void UpdateBallEntry(BallDetail ball)
        {
            string overBall = (ball.overNo - 1) + "." + ball.ballNo;
            BallEntryDB row = connection.Table<BallEntryDB>().FirstOrDefault(r => r.f2 == ball.matchID && r.f3 == ball.innings && r.f5 == overBall);
            if (row == null)
            {
                connection.Insert(new BallEntryDB { f2 = ball.matchID, f3 = ball.innings, f5 = overBall, f6 = ball.outcome, f7 = ball.userSelection });
            }
            else
            {
                row.f6 = ball.outcome;
                row.f7 = ball.userSelection;
                connection.Update(row);
            }
        }

        /// <summary>
        /// Deletes the rows of matches that are no longer listed.
        /// </summary>
        public void RemoveInvalidEntries()
        {
            HashSet<string> listed = new HashSet<string>(LiveDB.instance.liveJson.matches.Select(m => m.matchID));
            foreach (BallEntryDB row in ballEntriesInDB.Where(r => !listed.Contains(r.f2)))
            {
                connection.Delete(row);
            }
        }
    }
}
