// Stand-in for Playtomic's leaderboards (a game server keeping scores per table and player): the
// called members only. Saved scores are kept in memory for the run, one per player and table
// when duplicates are not allowed, and List gives a player's scores in a table back. The server
// answers at once.
using System;
using System.Collections.Generic;

namespace Playtomic
{
    /// <summary>Custom fields of a score, by name.</summary>
    public class PDictionary : Dictionary<string, object>
    {
    }

    public class PResponse
    {
        public bool success;
    }

    public class PlayerScore
    {
        public string playername;
        public string playerid;
        public long points;
        public string table;
        public PDictionary fields = new PDictionary();
        public bool allowduplicates;

        internal PlayerScore Copy()
        {
            PlayerScore copy = (PlayerScore)MemberwiseClone();
            copy.fields = new PDictionary();
            if (fields != null)
                foreach (KeyValuePair<string, object> field in fields)
                    copy.fields.Add(field.Key, field.Value);
            return copy;
        }
    }

    public class PLeaderboardOptions
    {
        public string table;
        public string playerid;
    }

    public static class Leaderboards
    {
        static readonly List<PlayerScore> scores = new List<PlayerScore>();

        public static void Save(PlayerScore score, Action<PResponse> callback)
        {
            bool ok = score != null && !string.IsNullOrEmpty(score.table);
            if (ok)
            {
                if (!score.allowduplicates)
                    scores.RemoveAll(s => s.table == score.table && s.playerid == score.playerid);
                scores.Add(score.Copy());
            }
            if (callback != null)
                callback(new PResponse { success = ok });
        }

        /// <summary>The scores of a table, only the given player's when one is named, latest first.</summary>
        public static void List(PLeaderboardOptions options, Action<List<PlayerScore>, int, PResponse> callback)
        {
            bool ok = options != null && !string.IsNullOrEmpty(options.table);
            List<PlayerScore> found = new List<PlayerScore>();
            if (ok)
                for (int i = scores.Count - 1; i >= 0; i--)
                    if (scores[i].table == options.table && (string.IsNullOrEmpty(options.playerid) || scores[i].playerid == options.playerid))
                        found.Add(scores[i].Copy());
            if (callback != null)
                callback(found, found.Count, new PResponse { success = ok });
        }
    }
}
