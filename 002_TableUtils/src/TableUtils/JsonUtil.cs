/*
 * Parses JSON strings into SimpleJSON nodes. A null or empty string is not parsed: it gives an
 * empty node, an empty array or 0 instead.
 */
using System;
using SimpleJSON;
using UnityEngine;

namespace TableUtils
{
    public class JsonUtil
    {
        public static SimpleJSON.JSONNode ParseJson(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return new SimpleJSON.JSONNode();
            }
            else
            {
                return SimpleJSON.JSONNode.Parse(value);
            }
        }

        public static SimpleJSON.JSONArray ParseArray(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return new SimpleJSON.JSONArray();
            }

            return SimpleJSON.JSONNode.Parse(value).AsArray;
        }

        public static SimpleJSON.JSONNode ParseInt(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                // The int 0 is implicitly converted to a numeric JSONNode.
                return 0;
            }
            else
            {
                // The parsed node is read as an int, and that int is implicitly wrapped back into
                // a JSONNode.
                return SimpleJSON.JSONNode.Parse(value).AsInt;
            }
        }
    }
}
