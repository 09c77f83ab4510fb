// Stand-in for Photon3Unity3D's Hashtable and DebugLevel: a dictionary whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; TryGetValue(key, out v); return v; }
            set { base[key] = value; }
        }

        internal void MergeFrom(Hashtable props)
        {
            foreach (var kv in props)
            {
                if (kv.Value == null) Remove(kv.Key);
                else base[kv.Key] = kv.Value;
            }
        }

        internal bool Matches(Hashtable expected)
        {
            if (expected == null) return true;
            foreach (var kv in expected)
                if (!Equals(this[kv.Key], kv.Value)) return false;
            return true;
        }
    }

    /// <summary>
    /// Photon's DebugLevel also has ALL, which is missing here.
    /// </summary>
    public enum DebugLevel { OFF, ERROR, WARNING, INFO }
}
