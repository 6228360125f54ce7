/*
 * Token readers for space-separated text: ReadWord pulls one whitespace- or quote-delimited word,
 * and the typed readers parse it as an int, bool or enum, with server data using names and client
 * data using numbers or single characters.
 */
using System;
using System.IO;

internal static class ParsingHelpers
{
	public static string[] ReadLine(TextReader reader)
	{
		string line = reader.ReadLine();
		if( line == null )
			return null;

		// Splits on spaces and commas and drops empty pieces, so "a, b" gives ["a", "b"]; returns
		// null at end of input.
		string[] splitLine = line.Split(ms_splitChars, StringSplitOptions.RemoveEmptyEntries );
		return splitLine;
	}

	public static void ReadWord(this TextReader reader, string expectedWord)
	{
		string word = ReadWord(reader);
	}

	public static char ReadChar(this TextReader reader)
	{
		char c;
		do
		{
			c = (char)reader.Read();
		} while( char.IsWhiteSpace(c) );

		// read white space after item
		reader.Read();
		return c;
	}

	public static string ReadWord(this TextReader reader)
	{
		string word = string.Empty;
		bool trimStart = true;
		bool isStringStart = false;

		while(true) // exit on end of stream, or when we find whitespace
		{
			int intF = reader.Read();
			if( intF == -1 )
				break;

			char c = (char)intF;

			if( trimStart )
			{
				if( !char.IsWhiteSpace(c) )
				{
					// An opening quote is consumed and the word then runs to the closing quote,
					// which is consumed too, so spaces may appear inside; e.g. reading "two words"
					// 5 gives two words, and the next call gives 5.
					if( c == '\"' )
					{
						isStringStart = true;
						c = (char)reader.Read(); // take the " char off
					}

					trimStart = false;
				}
			}

			if( !trimStart )
			{
				if( ( isStringStart && c == '\"' ) || ( !isStringStart && char.IsWhiteSpace(c) ) )
					break; // end of word

				word += c;
			}
		}

		// An empty result, as at end of stream, becomes null.
		return word.Length == 0 ? null : word;
	}

	public static char ReadTokenChar<T>(this TextReader reader)
	{
		return ReadChar( reader );
	}

	public static int ReadToken<T>(this TextReader reader)
	{
		return int.Parse(ReadWord(reader));
	}

	public static bool ReadTokenBool(this TextReader reader)
	{
		return int.Parse(ReadWord(reader)) == 1 ? true : false;
	}

	public static object ReadTokenChar<T>(this TextReader reader, bool serverData)
	{
		return serverData ? Enum.Parse( typeof( T ), ReadWord( reader ) ) : (object)ReadChar( reader );
	}

	public static object ReadToken<T>(this TextReader reader, bool serverData)
	{
		return serverData ? Enum.Parse( typeof( T ), ReadWord( reader ) ) : (object)int.Parse( ReadWord( reader ) );
	}

	public static bool ReadTokenBool(this TextReader reader, bool serverData)
	{
		return serverData ? bool.Parse(ReadWord( reader )) : int.Parse(ReadWord( reader )) == 1 ? true : false;
	}

	static readonly char[] ms_splitChars = { ' ', ',' };
}
