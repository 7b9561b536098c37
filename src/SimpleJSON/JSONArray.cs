/*
 * A JSON array node backed by a list of child nodes. Reads past either end return a
 * JSONLazyCreator tied to this array instead of throwing. Writes past the end, keyed writes and
 * Add all append and ignore the key. The array renders itself as compact or indented text, and its
 * binary form is a tag, a count and then each child in order.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public JSONArray() { }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                // Any out-of-range index appends, so a[-1] = x and a[a.Count] = x both add at the
                // end.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this); }
            set { m_List.Add(value); }
        }

        public override int Count => m_List.Count;

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            var tmp = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return tmp;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            m_List.Remove(aNode);
            // Returns the argument whether or not it was in the list.
            return aNode;
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (JSONNode N in m_List)
                    yield return N;
            }
        }

        public new IEnumerator GetEnumerator()
        {
            foreach (JSONNode N in m_List)
                yield return N;
        }

        public override string ToString()
        {
            var s = "[ ";
            foreach (JSONNode N in m_List)
            {
                // The opening "[ " is 2 characters, so a comma goes before every item but the
                // first; an empty array gives "[  ]".
                if (s.Length > 2)
                    s += ", ";
                s += N.ToString();
            }

            s += " ]";
            return s;
        }

        public override string ToString(string aPrefix)
        {
            var s = "[ ";
            foreach (JSONNode N in m_List)
            {
                if (s.Length > 3)
                    s += ", ";
                // Each item goes on its own line, indented three spaces past aPrefix.
                s = s + "\n" + aPrefix + "   ";
                s += N.ToString(aPrefix + "   ");
            }

            s = s + "\n" + aPrefix + "]";
            return s;
        }

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Array);
            // The count is written as a 4-byte int, so a reader knows how many children follow.
            aWriter.Write(m_List.Count);
            for (var i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }
    }
}
