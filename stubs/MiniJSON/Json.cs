// Stand-in for MiniJSON as bundled with the Facebook SDK for Unity (Facebook.MiniJSON): a small JSON reader.
// Objects become Dictionary<string, object>, arrays List<object>, numbers long (no '.', 'e' or 'E') or double; bad input gives null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            var position = 0;
            try
            {
                var value = ParseValue(json, ref position);
                // Text left after the first value makes the result null here, unlike MiniJSON,
                // which returns the first value and ignores the rest.
                return Peek(json, ref position, false) == '\0' ? value : null;
            }
            catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException || exception is ArgumentException)
            {
                // Malformed text, e.g. an unterminated string or a short \u escape.
                return null;
            }
        }

        // The next non-space character, '\0' at the end (an error when required).
        private static char Peek(string json, ref int position, bool required = true)
        {
            while (position < json.Length && char.IsWhiteSpace(json[position]))
                position++;
            if (position < json.Length)
                return json[position];
            if (required)
                throw new FormatException("Unexpected end of JSON");
            return '\0';
        }

        private static void Expect(string json, ref int position, char expected)
        {
            if (Peek(json, ref position) != expected)
                throw new FormatException("Expected '" + expected + "' at " + position);
            position++;
        }

        private static object ParseValue(string json, ref int position)
        {
            var c = Peek(json, ref position);
            if (c == '"')
                return ParseString(json, ref position);
            if (c == '{' || c == '[')
            {
                position++;
                var close = c == '{' ? '}' : ']';
                var table = new Dictionary<string, object>();
                var array = new List<object>();
                var first = true;
                while (Peek(json, ref position) != close)
                {
                    if (!first)
                        Expect(json, ref position, ',');
                    first = false;
                    if (c == '[')
                    {
                        array.Add(ParseValue(json, ref position));
                        continue;
                    }
                    if (Peek(json, ref position) != '"')
                        throw new FormatException("Expected a key at " + position);
                    var key = ParseString(json, ref position);
                    Expect(json, ref position, ':');
                    table[key] = ParseValue(json, ref position);
                }
                position++;
                return c == '{' ? table : array;
            }

            var start = position;
            while (position < json.Length && "{}[],:\" \t\r\n".IndexOf(json[position]) < 0)
                position++;
            var word = json.Substring(start, position - start);
            switch (word)
            {
                case "true": return true;
                case "false": return false;
                case "null": return null;
            }
            // A word with 'e' or 'E' but no '.' becomes a double here, and an unparsable word
            // fails the whole parse. MiniJSON looks only for '.', so such a word comes back as a
            // long (0 when it will not parse).
            if (word.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer))
                return integer;
            if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                return number;
            throw new FormatException("Unexpected '" + word + "' at " + start);
        }

        private static string ParseString(string json, ref int position)
        {
            var builder = new StringBuilder();
            position++;
            while (true)
            {
                var c = json[position++];
                if (c == '"')
                    return builder.ToString();
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                c = json[position++];
                if (c == 'u')
                {
                    builder.Append((char)Convert.ToInt32(json.Substring(position, 4), 16));
                    position += 4;
                    continue;
                }
                builder.Append(c switch { 'b' => '\b', 'f' => '\f', 'n' => '\n', 'r' => '\r', 't' => '\t', _ => c });
            }
        }
    }
}
