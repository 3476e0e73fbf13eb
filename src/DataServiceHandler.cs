/*
 * Keeps the player's per-ball predictions in a SQLite table in the persistent data folder, one row
 * per match, innings and over.ball. Awake must run first: it sets the static instance, opens the
 * connection and creates the table, which OnDestroy later closes. UpdateBallEntry inserts a row
 * the first time a ball is seen and afterwards overwrites its outcome and selection.
 * RemoveInvalidEntries deletes rows whose match is missing from LiveDB's current match list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite4Unity3d;
using UnityEngine;

namespace DS
{
    /// <summary>
    /// One ball's prediction, overBall being "over.ball" with the over counted from 0. The columns
    /// keep the names the table was made with.
    /// </summary>
    public class BallEntryDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement, SQLite.Column("f1")]
        public int id { get; set; }
        [SQLite.Column("f2")]
        public string matchID { get; set; }
        [SQLite.Column("f3")]
        public int innings { get; set; }
        [SQLite.Column("f5")]
        public string overBall { get; set; }
        [SQLite.Column("f6")]
        public string outcome { get; set; }
        [SQLite.Column("f7")]
        public string userSelection { get; set; }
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
            // Each read loads the whole table into a new list.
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
            // Overs are stored counted from 0: overNo 3 and ballNo 4 give "2.4".
            string overBall = (ball.overNo - 1) + "." + ball.ballNo;
            BallEntryDB row = connection.Table<BallEntryDB>().FirstOrDefault(r => r.matchID == ball.matchID && r.innings == ball.innings && r.overBall == overBall);
            if (row == null)
            {
                connection.Insert(new BallEntryDB { matchID = ball.matchID, innings = ball.innings, overBall = overBall, outcome = ball.outcome, userSelection = ball.userSelection });
            }
            else
            {
                row.outcome = ball.outcome;
                row.userSelection = ball.userSelection;
                connection.Update(row);
            }
        }

        /// <summary>
        /// Deletes the rows of matches that are no longer listed.
        /// </summary>
        public void RemoveInvalidEntries()
        {
            HashSet<string> listed = new HashSet<string>(LiveDB.instance.liveJson.matches.Select(m => m.matchID));
            // ballEntriesInDB has already copied the rows into a list, so deleting does not change
            // the sequence being walked.
            foreach (BallEntryDB row in ballEntriesInDB.Where(r => !listed.Contains(r.matchID)))
            {
                connection.Delete(row);
            }
        }
    }
}
