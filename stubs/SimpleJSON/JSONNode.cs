// Stand-in for the SimpleJSON library: the node tree (JSONNode, JSONClass, JSONArray, JSONData) with a real JSON reader and writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            return JSONNode.Parse(text);
        }
    }

    public class JSONNode
    {
        // a container handed out for a missing key: it joins the tree when something is added to it
        internal JSONLazyCreator pending;

        internal void Attach()
        {
            if ((object)pending == null) return;
            var p = pending;
            pending = null;
            p.Materialize(this);
        }

        public virtual JSONNode this[int index] { get { return new JSONLazyCreator(this, null); } set { } }
        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(this, key); } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<string> Keys { get { return Enumerable.Empty<string>(); } }
        public virtual IEnumerable<JSONNode> Childs { get { return Enumerable.Empty<JSONNode>(); } }
        public virtual bool ContainsKey(string key) { return false; }
        public virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) { Add(null, item); }
        public virtual JSONNode Remove(string key) { return null; }
        public virtual JSONNode Remove(int index) { return null; }
        public virtual JSONNode Remove(JSONNode node) { return node; }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONClass AsObject { get { return this as JSONClass; } }
        internal virtual bool IsNullish { get { return false; } }

        // Leaf assignment (AsInt = 3, Value = "x"): a JSONData changes in place, a lazy node creates its path.
        internal virtual void SetData(string text, JSONData.Kind kind) { }

        public int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                double d = AsDouble;
                return d >= int.MinValue && d <= int.MaxValue ? (int)d : 0;
            }
            set { SetData(value.ToString(CultureInfo.InvariantCulture), JSONData.Kind.Number); }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
            set { SetNumber(value.ToString(CultureInfo.InvariantCulture), !float.IsNaN(value) && !float.IsInfinity(value)); }
        }

        public double AsDouble
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
            }
            set { SetNumber(value.ToString("R", CultureInfo.InvariantCulture), !double.IsNaN(value) && !double.IsInfinity(value)); }
        }

        public bool AsBool
        {
            get
            {
                string v = Value;
                bool b;
                if (bool.TryParse(v, out b)) return b;
                double d;
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d != 0;
                return !string.IsNullOrEmpty(v);
            }
            set { SetData(value ? "true" : "false", JSONData.Kind.Bool); }
        }

        void SetNumber(string text, bool finite)
        {
            SetData(text, finite ? JSONData.Kind.Number : JSONData.Kind.String);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal virtual void Write(StringBuilder sb)
        {
            sb.Append("null");
        }

        public JSONNode GetValueByIndex(int index)
        {
            return this[index];
        }

        public bool IsEmpty()
        {
            return Count == 0 && string.IsNullOrEmpty(Value);
        }

        public JSONNode Copy()
        {
            return Parse(ToString()) ?? new JSONNode();
        }

        // Takes over the other node's content: an object's keys are set one by one, an array's items replace ours.
        public void Update(JSONNode other)
        {
            if ((object)other == null) return;
            if (this is JSONClass && other is JSONClass)
            {
                foreach (var kv in other.AsObject) this[kv.Key] = kv.Value;
            }
            else if (this is JSONArray && other is JSONArray)
            {
                while (Count > 0) Remove(0);
                foreach (var n in other.Childs) Add(n);
            }
            else if (other is JSONData)
            {
                var d = (JSONData)other;
                SetData(d.Text, d.DataKind);
            }
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator JSONNode(int i)
        {
            return new JSONData(i.ToString(CultureInfo.InvariantCulture), JSONData.Kind.Number);
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        static bool Nullish(object o)
        {
            var n = o as JSONNode;
            return o == null || ((object)n != null && n.IsNullish);
        }

        // A missing key (lazy node) and a JSON null compare equal to null, as in SimpleJSON.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = Nullish(a), bn = Nullish(b);
            if (an || bn) return an && bn;
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static JSONNode Parse(string text)
        {
            if (text == null) return null;
            var p = new JSONParser(text.TrimStart('\uFEFF'));
            p.SkipSpace();
            if (p.AtEnd) return null;
            var node = p.ReadValue();
            p.SkipSpace();
            if (!p.AtEnd) throw p.Error("unexpected text after the JSON value");
            return node;
        }

        // Reads SimpleJSON's binary form (a tag byte per node); a stream holding JSON text is parsed as text.
        public static JSONNode LoadFromStream(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            byte[] bytes = ms.ToArray();
            if (bytes.Length == 0) return null;
            if (bytes[0] > 7) return Parse(new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd());
            using (var r = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
                return ReadBinary(r);
        }

        static JSONNode ReadBinary(BinaryReader r)
        {
            byte tag = r.ReadByte();
            switch (tag)
            {
                case 1:
                {
                    var arr = new JSONArray();
                    for (int n = r.ReadInt32(); n > 0; n--) arr.Add(ReadBinary(r));
                    return arr;
                }
                case 2:
                {
                    var obj = new JSONClass();
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        string key = r.ReadString();
                        obj.Add(key, ReadBinary(r));
                    }
                    return obj;
                }
                case 3: return new JSONData(r.ReadString());
                case 4: return r.ReadInt32();
                case 5: return new JSONData(r.ReadDouble().ToString("R", CultureInfo.InvariantCulture), JSONData.Kind.Number);
                case 6: return new JSONData(r.ReadBoolean() ? "true" : "false", JSONData.Kind.Bool);
                case 7: return new JSONData(r.ReadSingle().ToString(CultureInfo.InvariantCulture), JSONData.Kind.Number);
                default: throw new FormatException("unknown SimpleJSON binary tag " + tag);
            }
        }
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();
        public override JSONNode this[string key]
        {
            get
            {
                JSONNode n;
                return key != null && dict.TryGetValue(key, out n) ? n : new JSONLazyCreator(this, key);
            }
            set { Add(key, value); }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < dict.Count ? dict.GetAt(index).Value : new JSONLazyCreator(this, null); }
            set
            {
                if (index >= 0 && index < dict.Count) dict.SetAt(index, value ?? JSONData.Null());
                else Add(null, value);
            }
        }

        public override int Count { get { return dict.Count; } }
        public override IEnumerable<string> Keys { get { return dict.Keys.ToArray(); } }
        public override IEnumerable<JSONNode> Childs { get { return dict.Values.ToArray(); } }
        public override bool ContainsKey(string key) { return key != null && dict.ContainsKey(key); }

        public override void Add(string key, JSONNode item)
        {
            Attach();
            dict[key ?? Guid.NewGuid().ToString()] = item ?? JSONData.Null();
        }

        public override JSONNode Remove(string key)
        {
            JSONNode n;
            if (key == null || !dict.Remove(key, out n)) return null;
            return n;
        }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= dict.Count) return null;
            var n = dict.GetAt(index).Value;
            dict.RemoveAt(index);
            return n;
        }

        public override JSONNode Remove(JSONNode node)
        {
            for (int i = 0; i < dict.Count; i++)
                if (ReferenceEquals(dict.GetAt(i).Value, node)) { dict.RemoveAt(i); return node; }
            return null;
        }

        public void Clear()
        {
            dict.Clear();
        }

        public Dictionary<string, JSONNode> GetAsDictionary()
        {
            return new Dictionary<string, JSONNode>(dict);
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return dict.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in dict)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        readonly List<JSONNode> list = new List<JSONNode>();
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(this, null); }
            set
            {
                if (index >= 0 && index < list.Count) list[index] = value ?? JSONData.Null();
                else Add(null, value);
            }
        }

        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, key); }
            set { Add(null, value); }
        }

        public int FindIndex(Predicate<JSONNode> match) { return list.FindIndex(match); }

        public void Clear() { list.Clear(); }

        public override int Count { get { return list.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return list.ToArray(); } }

        public override void Add(string key, JSONNode item)
        {
            Attach();
            list.Add(item ?? JSONData.Null());
        }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= list.Count) return null;
            var n = list[index];
            list.RemoveAt(index);
            return n;
        }

        public override JSONNode Remove(JSONNode node)
        {
            int i = list.FindIndex(x => ReferenceEquals(x, node));
            if (i < 0) return null;
            list.RemoveAt(i);
            return node;
        }

        public List<JSONNode> GetAsList()
        {
            return new List<JSONNode>(list);
        }

        public void SetAsList(List<JSONNode> items)
        {
            Attach();
            list.Clear();
            foreach (var n in items) list.Add(n ?? JSONData.Null());
        }

        public JSONNode Find(Predicate<JSONNode> match)
        {
            return list.Find(match);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return list.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }

        string text;
        Kind kind;

        internal JSONData(string text, Kind kind)
        {
            this.text = text;
            this.kind = kind;
        }

        public JSONData(string value) : this(value, value == null ? Kind.Null : Kind.String) { }

        internal string Text { get { return text; } }
        internal Kind DataKind { get { return kind; } }

        internal static JSONData Null() { return new JSONData(null, Kind.Null); }

        public override string Value
        {
            get { return text ?? ""; }
            set { SetData(value, value == null ? Kind.Null : Kind.String); }
        }

        internal override bool IsNullish { get { return kind == Kind.Null; } }

        internal override void SetData(string text, Kind kind)
        {
            this.text = text;
            this.kind = kind;
        }

        internal override void Write(StringBuilder sb)
        {
            switch (kind)
            {
                case Kind.Null: sb.Append("null"); break;
                case Kind.String: WriteString(sb, text); break;
                default: sb.Append(text); break;
            }
        }
    }

    // What reading a missing key or index gives: reads as empty, 0 or false and equals null;
    // assigning into it (or into the array/object its AsArray/AsObject hands out) creates the path in its parent.
    internal sealed class JSONLazyCreator : JSONNode
    {
        readonly JSONNode parent;
        readonly string key;
        JSONNode created;

        internal JSONLazyCreator(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        internal JSONNode Materialize(JSONNode node)
        {
            if ((object)created != null) return created;
            created = node;
            if (key == null) parent.Add(node);
            else parent[key] = node;
            return node;
        }

        JSONNode Container(bool array)
        {
            return created ?? Materialize(array ? (JSONNode)new JSONArray() : new JSONClass());
        }

        public override JSONNode this[string k]
        {
            get { return (object)created != null ? created[k] : new JSONLazyCreator(this, k); }
            set { Container(false)[k] = value; }
        }

        public override JSONNode this[int index]
        {
            get { return (object)created != null ? created[index] : new JSONLazyCreator(this, null); }
            set { Container(true)[index] = value; }
        }

        public override string Value
        {
            get { return (object)created != null ? created.Value : ""; }
            set { SetData(value, value == null ? JSONData.Kind.Null : JSONData.Kind.String); }
        }

        internal override void SetData(string text, JSONData.Kind kind)
        {
            if ((object)created != null) created.SetData(text, kind);
            else Materialize(new JSONData(text, kind));
        }

        public override int Count { get { return (object)created != null ? created.Count : 0; } }
        public override IEnumerable<string> Keys { get { return (object)created != null ? created.Keys : base.Keys; } }
        public override IEnumerable<JSONNode> Childs { get { return (object)created != null ? created.Childs : base.Childs; } }
        public override bool ContainsKey(string k) { return (object)created != null && created.ContainsKey(k); }
        internal override bool IsNullish { get { return (object)created == null || created.IsNullish; } }

        public override void Add(string k, JSONNode item)
        {
            Container(k == null).Add(k, item);
        }

        public override JSONNode Remove(string k) { return (object)created != null ? created.Remove(k) : null; }
        public override JSONNode Remove(int index) { return (object)created != null ? created.Remove(index) : null; }
        public override JSONNode Remove(JSONNode node) { return (object)created != null ? created.Remove(node) : null; }

        public override JSONArray AsArray
        {
            get
            {
                if ((object)created != null) return created.AsArray;
                return new JSONArray { pending = this };
            }
        }

        public override JSONClass AsObject
        {
            get
            {
                if ((object)created != null) return created.AsObject;
                return new JSONClass { pending = this };
            }
        }

        internal override void Write(StringBuilder sb)
        {
            if ((object)created != null) created.Write(sb);
            else sb.Append("null");
        }
    }

    sealed class JSONParser
    {
        readonly string s;
        int pos;

        internal JSONParser(string s) { this.s = s; }

        internal bool AtEnd { get { return pos >= s.Length; } }

        internal Exception Error(string what)
        {
            return new FormatException("JSON parse error at " + pos + ": " + what);
        }

        internal void SkipSpace()
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        char Next()
        {
            SkipSpace();
            if (AtEnd) throw Error("unexpected end");
            return s[pos];
        }

        void Expect(char c)
        {
            if (Next() != c) throw Error("expected '" + c + "'");
            pos++;
        }

        internal JSONNode ReadValue()
        {
            char c = Next();
            if (c == '{')
            {
                pos++;
                var obj = new JSONClass();
                if (Next() == '}') { pos++; return obj; }
                while (true)
                {
                    if (Next() != '"') throw Error("expected a key");
                    string k = ReadString();
                    Expect(':');
                    obj.Add(k, ReadValue());
                    char d = Next();
                    pos++;
                    if (d == '}') return obj;
                    if (d != ',') { pos--; throw Error("expected ',' or '}'"); }
                }
            }
            if (c == '[')
            {
                pos++;
                var arr = new JSONArray();
                if (Next() == ']') { pos++; return arr; }
                while (true)
                {
                    arr.Add(ReadValue());
                    char d = Next();
                    pos++;
                    if (d == ']') return arr;
                    if (d != ',') { pos--; throw Error("expected ',' or ']'"); }
                }
            }
            if (c == '"') return new JSONData(ReadString(), JSONData.Kind.String);
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.')) pos++;
            string tok = s.Substring(start, pos - start);
            if (tok == "true" || tok == "false") return new JSONData(tok, JSONData.Kind.Bool);
            if (tok == "null") return JSONData.Null();
            double num;
            if (tok.Length > 0 && (tok[0] == '-' || char.IsDigit(tok[0])) && char.IsDigit(tok[tok.Length - 1])
                && double.TryParse(tok, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
                return new JSONData(tok, JSONData.Kind.Number);
            pos = start;
            throw Error("unexpected '" + c + "'");
        }

        string ReadString()
        {
            pos++;
            var sb = new StringBuilder();
            while (true)
            {
                if (AtEnd) throw Error("unterminated string");
                char c = s[pos++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (AtEnd) throw Error("unterminated string");
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            throw Error("bad \\u escape");
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
        }
    }
}
