// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's client library): a dictionary whose indexer reads null for a missing key.
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int capacity) : base(capacity)
        {
        }

        public Hashtable(IDictionary<object, object> other) : base(other)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set
            {
                base[key] = value;
            }
        }

        public object Clone()
        {
            return new Hashtable(this);
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder("{");
            foreach (KeyValuePair<object, object> pair in this)
            {
                if (text.Length > 1)
                {
                    text.Append(", ");
                }
                text.Append('(').Append(pair.Key).Append(")=(").Append(pair.Value ?? "null").Append(')');
            }
            return text.Append('}').ToString();
        }
    }
}
