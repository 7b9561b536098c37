/*
 * Concrete nodes of a small JSON library: JSONClass keeps an object's members in a dictionary
 * keyed by name, JSONData holds every scalar as text, and JSON.Parse forwards to JSONNode.Parse.
 * Both render themselves as compact or indented JSON and write a tagged binary form to a
 * BinaryWriter. Reading a missing key yields a JSONLazyCreator bound to this object and key
 * instead of null.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
namespace SimpleJSON
{
    public class JSONClass : JSONNode, IEnumerable
    {
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
        public JSONClass()
        {
        }
        public override JSONNode this[string aKey]
        {
            get
            {
                if (m_Dict.ContainsKey(aKey))
                    return m_Dict[aKey];
                else
                    return new JSONLazyCreator(this, aKey);
            }
            set
            {
                // Setting an existing key replaces its value; a new key is added.
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = value;
                else
                    m_Dict.Add(aKey, value);
            }
        }

        /// <summary>
        /// Positional access follows the dictionary's enumeration order; out of range, get returns
        /// null and set does nothing.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return null;
                return m_Dict.ElementAt(aIndex).Value;
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return;
                string key = m_Dict.ElementAt(aIndex).Key;
                m_Dict[key] = value;
            }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            // A null or empty key is stored under a fresh GUID string, so unnamed items never
            // collide; an existing key is overwritten.
            if (!string.IsNullOrEmpty(aKey))
            {
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = aItem;
                else
                    m_Dict.Add(aKey, aItem);
            }
            else
                m_Dict.Add(Guid.NewGuid().ToString(), aItem);
        }

        /// <summary>
        /// Returns the removed node, or null when the key is absent.
        /// </summary>
        public override JSONNode Remove(string aKey)
        {
            if (!m_Dict.ContainsKey(aKey))
                return null;
            JSONNode tmp = m_Dict[aKey];
            m_Dict.Remove(aKey);
            return tmp;
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_Dict.Count)
                return null;
            var item = m_Dict.ElementAt(aIndex);
            m_Dict.Remove(item.Key);
            return item.Value;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            try
            {
                // The first member whose value equals aNode is removed; when none matches, First
                // throws and the catch returns null.
                var item = m_Dict.Where(k => k.Value == aNode).First();
                m_Dict.Remove(item.Key);
                return aNode;
            }
            catch
            {
                return null;
            }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                    yield return N.Value;
            }
        }
        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                yield return N;
        }

        public override string ToString()
        {
            string result = "{";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                // Length exceeds 2 only after a member has been written, so ", " lands between
                // members and an empty object gives {}.
                if (result.Length > 2)
                    result += ", ";
                result += "\"" + JSONNode.Escape(N.Key) + "\":" + N.Value.ToString();
            }
            result += "}";
            return result;
        }

        public override string ToString(string aPrefix)
        {
            string result = "{ ";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                // "{ " has length 2, so the check passes once a member is present; each member
                // starts a new line indented by the prefix plus three spaces.
                if (result.Length > 3)
                    result += ", ";
                result += "\n" + aPrefix + "   ";
                result += "\"" + JSONNode.Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix + "   ");
            }
            result += "\n" + aPrefix + "}";
            return result;
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // Layout: tag byte, member count as int, then each key string followed by its value's
            // own serialized form.
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Dict.Count);
            foreach (string K in m_Dict.Keys)
            {
                aWriter.Write(K);
                m_Dict[K].Serialize(aWriter);
            }
        }
    }
    // End of JSONClass

    public class JSONData : JSONNode
    {
        /// <summary>
        /// Numbers and booleans are kept as their text form too.
        /// </summary>
        private string m_Data;

        public JSONData(string aData)
        {
            m_Data = aData;
        }
        public JSONData(float aData)
        {
            // The numeric and bool constructors store their text through JSONNode's As* setters.
            AsFloat = aData;
        }
        public JSONData(double aData)
        {
            AsDouble = aData;
        }
        public JSONData(bool aData)
        {
            AsBool = aData;
        }
        public JSONData(int aData)
        {
            AsInt = aData;
        }

        public override string Value
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        public override string ToString()
        {
            // Always quoted, so numbers and booleans print as JSON strings in both forms.
            return "\"" + JSONNode.Escape(m_Data) + "\"";
        }
        public override string ToString(string aPrefix)
        {
            return "\"" + JSONNode.Escape(m_Data) + "\"";
        }


        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // Picks the first typed tag whose value, written back as text, matches the stored text
            // exactly: "42" goes out as IntValue, while "hello" matches none and is written as a
            // plain string under Value.
            var tmp = new JSONData("");

            tmp.AsInt = AsInt;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.IntValue);
                aWriter.Write(AsInt);
                return;
            }
            tmp.AsFloat = AsFloat;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.FloatValue);
                aWriter.Write(AsFloat);
                return;
            }
            tmp.AsDouble = AsDouble;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.DoubleValue);
                aWriter.Write(AsDouble);
                return;
            }

            tmp.AsBool = AsBool;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.BoolValue);
                aWriter.Write(AsBool);
                return;
            }
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data);
        }
    }
    // End of JSONData

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            // Static entry point for parsing text into a node tree.
            return JSONNode.Parse(aJSON);
        }
    }
}
