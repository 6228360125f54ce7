/*
 * Converts gifts and their elements to and from one comma-separated line. Each object starts with
 * the marker v, or is the single word x when null. Nested elements are written inline into the
 * same word list and read back through one index passed by ref, so each reader consumes exactly
 * the words its writer produced. Example: a gift named "a,b" with value 5 and one null element
 * becomes "v,a;b,5,1,x".
 */
using System;

/// <summary> Gift sent by some player to a player </summary>
public class Gift {

	public string GifterName;
	public int GifterValue;
	public GiftElement[] Elements;

    private const string Comma = ",";

    public class GiftElement {
        public GiftElementType Type;
        public int Value;

        public static string Serialize(GiftElement o) {
            if (o == null)
                return "x";

            // Builds "v,Type,Value" using the enum name, then drops the comma left after Value.
            string s = "v,";
            s += o.Type + Comma;
            s += o.Value + Comma;
            return s.Substring(0, s.Length - 1);
        }

        public static GiftElement Deserialize(string[] words, ref int i) {
            // The marker word is consumed either way, so i is already past v when Type and Value
            // are read.
            if (words[i++] == "x")
                return null;

            var o = new GiftElement { Type = (GiftElementType)Enum.Parse(typeof(GiftElementType), words[i++]), Value = int.Parse(words[i++]) };
            return o;
        }
    }

	public static string Serialize(Gift o) {
		if(o == null)
			return "x";

		string s = "v,";
		// Commas in the name become semicolons so the name stays one word.
		s += EncodeString(o.GifterName) + Comma;
		s += o.GifterValue + Comma;
		if(o.Elements == null) {
			// -1 marks a null array, which keeps it distinct from an empty one, written as 0.
			s += "-1" + Comma;
		} else {
			s += o.Elements.GetLength(0) + Comma;
			foreach (GiftElement element in o.Elements) {
				s += GiftElement.Serialize(element) + Comma;
			}
		}

		return s.Substring(0, s.Length - 1);
	}

	public static Gift Deserialize(string s) {
		string[] words = s.Trim().Split(',');
		int i = 0;
		return Deserialize(words, ref i);
	}

	public static Gift Deserialize(string[] words, ref int i) {
		if(words[i++] == "x")
			return null;
		
		Gift o = new Gift();
		o.GifterName = DecodeString(words[i++]);
		o.GifterValue = int.Parse(words[i++]);

		int arrayLength = int.Parse(words[i++]);
		if(arrayLength >= 0) {
			// Each element takes at least one word, so a count larger than the remaining words is
			// rejected before the array is allocated.
			if(arrayLength > words.Length - i)
				throw new FormatException("Gift element count exceeds available data");
			o.Elements = new GiftElement[arrayLength];
			for(int k = 0; k < arrayLength; k++) {
                o.Elements[k] = GiftElement.Deserialize(words, ref i);
			}
		}

		return o;
	}

	private static string EncodeString(string s) {
		if(s == null)
			return "x";

		// A semicolon could not be told apart from an encoded comma when decoding, so names
		// containing one are refused.
		if(s.Contains(";"))
			throw new Exception("Nesting too deep");

		return s.Replace(',',';');
	}

	private static string DecodeString(string s) {
		if(s == "x")
			return null;

		return s.Replace(';',',');
	}
}
