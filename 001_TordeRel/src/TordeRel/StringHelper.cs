/*
 * Extension helpers for debug and log text. They quote values, join strings one per line, and
 * build slash-separated hierarchy paths for Unity objects. InString picks a format from the
 * object's runtime type. The file also has ordinal prefix and suffix checks, separator-joined
 * output through a StringBuilder, and unescaping of four backslash sequences.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Text;

namespace TordeRel
{
	public static class StringHelper
	{
        public static string Quoted(this string str)
        {
            return "\"" + str + "\"";
        }

        /// <summary>
        /// Calls ToString on obj, so a null obj throws; InString checks for null before reaching
        /// here.
        /// </summary>
        public static string Quoted(this object obj)
        {
            return Quoted(obj.ToString());
        }

        /// <summary>
        /// Every string, including the last, is followed by a newline: {"a","b"} gives "a\nb\n",
        /// and an empty sequence gives an empty string.
        /// </summary>
        public static string List(this IEnumerable<string> strings)
        {
            return strings.Aggregate(string.Empty, (aggregate, s) => aggregate += s + "\n");
        }

        public static string QuotedList(this IEnumerable<string> strings)
        {
            return strings.Aggregate(string.Empty, (aggregate, s) => aggregate += Quoted(s) + "\n");
        }

        /// <summary>
        /// For example, a Rigidbody on Child under Root gives "Root/Child.Rigidbody".
        /// </summary>
        public static string Path(this Component component)
        {
            return Path(component.transform) + "." + component.GetType().Name;
        }

        public static string Path(this GameObject gameObject)
        {
            return Path(gameObject.transform);
        }

        /// <summary>
        /// Walks up from the transform to the root, prepending each parent's name.
        /// </summary>
        public static string Path(this Transform transform)
        {
            var path = transform.name;
            while (transform.parent != null)
            {
                transform = transform.parent;
                path = transform.name + "/" + path;
            }

            return path;
        }

        /// <summary>
        /// A plain string is IEnumerable&lt;char&gt;, not IEnumerable&lt;string&gt;, so it falls
        /// through to Quoted. String sequences are checked before Component and GameObject.
        /// </summary>
        public static string InString(this object o)
        {
            if (o == null)
            {
                return "NULL";
            }

            var strings = o as IEnumerable<string>;
            if (strings != null)
            {
                return QuotedList(strings);
            }

            var component = o as Component;
            if (component != null)
            {
                return Path(component);
            }

            var go = o as GameObject;
            if (go != null)
            {
                return Path(go.transform);
            }

            return Quoted(o);
        }

        /// <summary>
        /// Compares char by char, ordinally and without culture rules; an empty prefix returns
        /// true.
        /// </summary>
        public static bool StartsWithFast(this string str, string prefix)
        {
            if (prefix.Length > str.Length)
            {
                return false;
            }

            for (int i = 0; i < prefix.Length; i++)
            {
                if (str[i] != prefix[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares backwards from both ends; for "file.txt" and ".txt", str indices 7 to 4 are
        /// matched against postfix indices 3 to 0.
        /// </summary>
        public static bool EndsWithFast(this string str, string postfix)
        {
            if (postfix.Length > str.Length)
            {
                return false;
            }

            var strI = str.Length - 1;
            var postI = postfix.Length - 1;
            for (int i = 0; i < postfix.Length; i++)
            {
                if (str[strI - i] != postfix[postI - i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each item is appended as an object, so {1,2,3} gives "1 2 3".
        /// </summary>
        public static string Stringify<T>(this IEnumerable<T> source, string seperator = " ")
        {
            return source.Stringify(seperator, (result, item) => result.Append(item));
        }

        public static string Stringify<T>(this IEnumerable<T> source, string seperator, Action<StringBuilder, T> aggregate)
        {
            return new StringBuilder().Append(source, seperator, aggregate).ToString();
        }

        /// <summary>
        /// The separator goes only before items after the first, so there is no leading or trailing
        /// separator, and an empty source appends nothing.
        /// </summary>
        public static StringBuilder Append<T>(this StringBuilder builder, IEnumerable<T> source, string seperator, Action<StringBuilder, T> aggregate)
        {
            bool first = true;
            foreach (T item in source)
            {
                if (!first)
                {
                    builder.Append(seperator);
                }

                first = false;
                aggregate(builder, item);
            }

            return builder;
        }

        /// <summary>
        /// Maps the character after a backslash to the character it produces; backslash sequences
        /// not listed here stay as written.
        /// </summary>
        static Dictionary<Char, Char> _escapeLookUp = new Dictionary<Char, Char>
        {
            {'\\', '\\'},
            {'n', '\n'},
            {'t', '\t'},
            {'"', '\"'},
        };

        /// <summary>
        /// Scans from one backslash to the next. For "a\nb" as four characters (a, backslash, n,
        /// b), it copies "a", appends a newline, then copies "b". A backslash before an unknown
        /// character, or at the very end, is kept as is.
        /// </summary>
        public static string Unescape(this string str)
        {
            if (str == null)
            {
                return null;
            }

            var valueStart = 0;
            var escapeIndex = str.IndexOf('\\', valueStart);
            var lastValueAdd = 0;
            if (escapeIndex < 0)
            {
                return str;
            }

            var builder = new StringBuilder();
            while (valueStart < str.Length && escapeIndex >= 0)
            {
                if (escapeIndex + 1 < str.Length)
                {
                    var key = str[escapeIndex + 1];
                    Char value;
                    if (_escapeLookUp.TryGetValue(key, out value))
                    {
                        builder.Append(str, lastValueAdd, escapeIndex - lastValueAdd);
                        builder.Append(value);
                        // Resuming two characters on means an escaped backslash pair yields one
                        // backslash, and its second backslash never starts a new escape.
                        valueStart = escapeIndex + 2;
                        lastValueAdd = escapeIndex + 2;
                        escapeIndex = str.IndexOf('\\', valueStart);
                        continue;
                    }
                }

                valueStart = escapeIndex + 1;
                escapeIndex = str.IndexOf('\\', valueStart);
            }

            // lastValueAdd stays zero only when no sequence matched, so the original string is
            // returned as is.
            if (lastValueAdd == 0)
            {
                return str;
            }

            // Copies the text after the last replaced sequence.
            if (lastValueAdd < str.Length)
            {
                builder.Append(str, lastValueAdd, str.Length - lastValueAdd);
            }

            return builder.ToString();
        }
	}
}
