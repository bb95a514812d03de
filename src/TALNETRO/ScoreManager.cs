using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace TALNETRO
{
    /// <summary>
    /// Turns play into tickets: the game's ticket events are counted in a queue (kept in
    /// OfflineCache) and sent as one AddCredit "combo" at game over.
    /// </summary>
    public class ScoreManager
    {
        private static ScoreManager _instance;

        public static ScoreManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ScoreManager();
                return _instance;
            }
        }

        /// <summary>
        /// The server's factor for score tickets; -1 means none was set and the game keeps its own
        /// (no call of this build sets one).
        /// </summary>
        public float ScoreEventFactor { get; } = -1;

        /// <summary>
        /// Counts one ticket event. addFakeTickets asks for the tickets to be shown before the
        /// server grants them; this build has no such display, so only the count is kept. Every
        /// caller passes false for the flag.
        /// </summary>
        public void QueueGameTickets(string eventId, bool addFakeTickets, bool flag)
        {
            Dictionary<string, int> queue = OfflineCache.Instance.Data.QueueCredits;
            if (queue == null)
            {
                queue = new Dictionary<string, int>();
                OfflineCache.Instance.Data.QueueCredits = queue;
            }
            int count;
            queue.TryGetValue(eventId, out count);
            queue[eventId] = count + 1;
        }

        /// <summary>
        /// Same as the other overload; startPos is where the shown tickets start.
        /// </summary>
        public void QueueGameTickets(string eventId, Vector3 startPos, bool addFakeTickets, bool flag)
        {
            QueueGameTickets(eventId, addFakeTickets, flag);
        }

        /// <summary>
        /// Sends the queued events as one AddCredit whose combo is the JSON object event id →
        /// count, e.g. {"GameWackyWarp-TicketEvent":2}, for the platform's game. The queue stays until
        /// the server accepts it. Nothing is sent when the queue is empty.
        /// </summary>
        public void SendQueuedCredits()
        {
            Dictionary<string, int> queue = OfflineCache.Instance.Data.QueueCredits;
            if (queue == null || queue.Count == 0)
                return;
            long total = 0;
            foreach (int count in queue.Values)
                total += count;
            string combo = JsonConvert.SerializeObject(queue);
            NetworkCommunication.Instance.AddCredit(PlatformPanelManager.Instance.gameName, "combo", total, string.Empty, combo);
        }

        /// <summary>
        /// Empties the queue of events.
        /// </summary>
        public void ResetQueueCredit()
        {
            OfflineCache.Instance.Data.QueueCredits = null;
        }

        /// <summary>
        /// Sends one credit of amount + extra tickets for the event at once.
        /// </summary>
        public void AddCredit(string gameName, string eventName, int amount, int extra = 0)
        {
            NetworkCommunication.Instance.AddCredit(gameName, eventName, (long)amount + extra);
        }
    }
}
