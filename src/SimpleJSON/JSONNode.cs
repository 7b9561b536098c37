using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }

    /// <summary>
    /// Base of every node. The typed accessors read Value and write it back as text in the
    /// invariant culture.
    /// </summary>
    public class JSONNode
    {
        /// <summary>
        /// Nodes that don't override these members drop writes, and their reads give null, empty
        /// text or zero.
        /// </summary>
        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual JSONNode this[int aIndex] { get { return null; } set { } }

        public virtual JSONNode this[string aKey] { get { return null; } set { } }

        public virtual string Value { get { return ""; } set { } }

        public virtual int Count { get { return 0; } }

        public virtual JSONNode Remove(string aKey) { return null; }

        public virtual JSONNode Remove(int aIndex) { return null; }

        public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public override string ToString() { return "JSONNode"; }

        public virtual string ToString(string aPrefix) { return "JSONNode"; }

        public virtual void Serialize(BinaryWriter aWriter) { }

        public virtual int AsInt
        {
            get
            {
                int v;
                // Only whole numbers parse, so "3.5", "1e3" and values past the int range read as
                // 0.
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual float AsFloat
        {
            get
            {
                float v;
                // The invariant culture makes "1.5" read as 1.5 on every device, while "1,5" reads
                // as 0.
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0f;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Text other than "true" or "false" reads as true when it is not empty.
        /// </summary>
        public virtual bool AsBool
        {
            get
            {
                bool v;
                // bool.TryParse ignores case, so "True" reads true. "0" and "no" also read true,
                // since they are not empty.
                return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value);
            }
            set { Value = value ? "true" : "false"; }
        }

        /// <summary>
        /// A lazy creator, what a missing key or index reads as, equals null.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            // Only the left node is checked, so lazy == null is true but null == lazy is false.
            if (b == null && a is JSONLazyCreator)
                return true;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Unlike ==, Equals gives false for a lazy creator against null.
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static string Escape(string aText)
        {
            StringBuilder result = new StringBuilder();
            // Only these seven characters are escaped. Other control characters and non-ASCII text
            // are copied as they are.
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '\\': result.Append("\\\\"); break;
                    case '\"': result.Append("\\\""); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    default: result.Append(c); break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Parses JSON text into JSONClass, JSONArray and JSONData nodes. Numbers, true, false and
        /// null are kept as their text. Malformed text throws.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            // Empty or all-white-space text throws at the first Peek.
            int i = 0;
            JSONNode result = ParseValue(aJSON, ref i);
            SkipWhiteSpace(aJSON, ref i);
            // Only one value is read, so "1 2" throws at the 2.
            if (i < aJSON.Length)
                throw new Exception("JSON Parse: unexpected '" + aJSON[i] + "' at " + i);
            return result;
        }

        private static JSONNode ParseValue(string aJSON, ref int i)
        {
            SkipWhiteSpace(aJSON, ref i);
            char c = Peek(aJSON, i);
            if (c == '{')
            {
                JSONClass obj = new JSONClass();
                i++;
                SkipWhiteSpace(aJSON, ref i);
                // This case is handled before the loop because the loop requires a key. "{,}" and
                // a trailing comma before } both throw.
                if (Peek(aJSON, i) == '}') { i++; return obj; }
                while (true)
                {
                    SkipWhiteSpace(aJSON, ref i);
                    if (Peek(aJSON, i) != '"')
                        throw new Exception("JSON Parse: expected a key at " + i);
                    string key = ParseString(aJSON, ref i);
                    SkipWhiteSpace(aJSON, ref i);
                    Expect(aJSON, ref i, ':');
                    obj.Add(key, ParseValue(aJSON, ref i));
                    SkipWhiteSpace(aJSON, ref i);
                    if (Peek(aJSON, i) == ',') { i++; continue; }
                    Expect(aJSON, ref i, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                JSONArray array = new JSONArray();
                i++;
                SkipWhiteSpace(aJSON, ref i);
                // A trailing comma, as in "[1,]", makes ParseValue read an empty token and throw.
                if (Peek(aJSON, i) == ']') { i++; return array; }
                while (true)
                {
                    array.Add(null, ParseValue(aJSON, ref i));
                    SkipWhiteSpace(aJSON, ref i);
                    if (Peek(aJSON, i) == ',') { i++; continue; }
                    Expect(aJSON, ref i, ']');
                    return array;
                }
            }
            if (c == '"')
                return new JSONData(ParseString(aJSON, ref i));

            int start = i;
            while (i < aJSON.Length && (char.IsLetterOrDigit(aJSON[i]) || aJSON[i] == '-' || aJSON[i] == '+' || aJSON[i] == '.'))
                i++;
            string token = aJSON.Substring(start, i - start);
            double number;
            // A bare token is kept as text only if it is true, false or null, or if it starts with
            // a digit or '-' and parses as a double. 12, -3.5 and 1e5 pass, while True, +1 and .5
            // throw.
            if (token == "true" || token == "false" || token == "null"
                || (token.Length > 0 && (char.IsDigit(token[0]) || token[0] == '-')
                    && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number)))
                return new JSONData(token);
            throw new Exception("JSON Parse: unexpected '" + token + "' at " + start);
        }

        private static string ParseString(string aJSON, ref int i)
        {
            StringBuilder result = new StringBuilder();
            i++;
            while (true)
            {
                // A string with no closing quote throws at the end of the text. Raw control
                // characters inside it are kept.
                char c = Peek(aJSON, i++);
                if (c == '"')
                    return result.ToString();
                if (c != '\\')
                {
                    result.Append(c);
                    continue;
                }
                char e = Peek(aJSON, i++);
                switch (e)
                {
                    case 'b': result.Append('\b'); break;
                    case 'f': result.Append('\f'); break;
                    case 'n': result.Append('\n'); break;
                    case 'r': result.Append('\r'); break;
                    case 't': result.Append('\t'); break;
                    case 'u':
                        // Exactly four hex digits must follow. Fewer left in the text throws here,
                        // and non-hex digits throw a FormatException.
                        if (i + 4 > aJSON.Length)
                            throw new Exception("JSON Parse: bad \\u escape at " + i);
                        // Each escape gives one char, so a surrogate pair written as two escapes
                        // rebuilds its character.
                        result.Append((char)int.Parse(aJSON.Substring(i, 4), NumberStyles.HexNumber));
                        i += 4;
                        break;
                    // Other escapes keep the character itself: \/ gives / and \q gives q.
                    default: result.Append(e); break;
                }
            }
        }

        private static char Peek(string aJSON, int i)
        {
            if (i >= aJSON.Length)
                throw new Exception("JSON Parse: unexpected end of text");
            return aJSON[i];
        }

        private static void Expect(string aJSON, ref int i, char c)
        {
            if (Peek(aJSON, i) != c)
                throw new Exception("JSON Parse: expected '" + c + "' at " + i);
            i++;
        }

        private static void SkipWhiteSpace(string aJSON, ref int i)
        {
            while (i < aJSON.Length && char.IsWhiteSpace(aJSON[i]))
                i++;
        }
    }
    // End of JSONNode

    /// <summary>
    /// What a missing key or index reads as. It reads as empty, and writing into it creates the
    /// node in its parent, under its key or at the end of the array.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
            m_Key = null;
        }

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        private void Set(JSONNode aVal)
        {
            m_Node.Add(m_Key, aVal);
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            JSONClass tmp = new JSONClass();
            tmp.Add(aKey, aItem);
            Set(tmp);
        }

        public override JSONNode this[int aIndex]
        {
            // Reads of missing paths chain. node["a"]["b"] gives a creator whose parent is another
            // creator, so one write builds both levels.
            get { return new JSONLazyCreator(this); }
            set
            {
                // The index is not kept, so lazy[5] = x makes an array holding x at index 0.
                JSONArray tmp = new JSONArray();
                tmp.Add(null, value);
                Set(tmp);
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set
            {
                JSONClass tmp = new JSONClass();
                tmp.Add(aKey, value);
                Set(tmp);
            }
        }

        /// <summary>
        /// Reads give empty text, so AsInt gives 0 and AsBool gives false.
        /// </summary>
        public override string Value
        {
            get { return ""; }
            set { Set(new JSONData(value)); }
        }

        public override string ToString() { return ""; }

        public override string ToString(string aPrefix) { return ""; }
    }
    // End of JSONLazyCreator
}
