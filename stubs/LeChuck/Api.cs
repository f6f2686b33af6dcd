// Stand-in for the LeChuck API client's api object and its answers (namespace LeChuckAPI.Api):
// always ready; putStat keeps the last value per stat, prints "[lechuck] stat NAME VALUE" and
// calls back with a StatPut; showInterlevelAd calls back at once with adEvent "endOk".
using System;
using System.Collections.Generic;

namespace LeChuckAPI.Api
{
    public class ApiClient
    {
        public bool getDemoUserInSimulationMode;
        public bool debug;
        public bool debugMethodCalls;

        // Last value put per stat name; each client starts empty.
        private readonly Dictionary<string, int> stats = new Dictionary<string, int>();

        public bool isReady()
        {
            return true;
        }

        /// <summary>
        /// Keeps value as the stat's last value and calls back with a StatPut describing it.
        /// The meaning of the last flag is not known; it is kept on the StatPut.
        /// </summary>
        public void putStat(Action<StatPut> callback, string stat, int value, bool flag = false)
        {
            stats[stat] = value;
            UnityEngine.Engine.Print("[lechuck] stat " + stat + " " + value);
            if (callback != null)
            {
                callback(new StatPut(stat, value, flag));
            }
        }

        /// <summary>Shows no ad: calls back at once with adEvent "endOk".</summary>
        public void showInterlevelAd(Action<InterlevelAd> callback, string url, bool firstFlag, bool secondFlag)
        {
            if (callback != null)
            {
                callback(new InterlevelAd("endOk"));
            }
        }
    }

    /// <summary>The answer to putStat: the stat, the value put and the flag passed.</summary>
    public class StatPut
    {
        public string stat;
        public int value;
        public bool flag;

        public StatPut(string stat, int value, bool flag)
        {
            this.stat = stat;
            this.value = value;
            this.flag = flag;
        }
    }

    /// <summary>An interlevel ad's event, e.g. "endOk".</summary>
    public class InterlevelAd
    {
        public string adEvent;

        public InterlevelAd(string adEvent)
        {
            this.adEvent = adEvent;
        }
    }
}
