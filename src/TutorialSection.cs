/*
 * Holds a section's start, length and current command index, read as three words in that order. A
 * null reader sets all three to 0.
 */
using System.IO;

public class TutorialSection
{
    public int StartIndex { get; set; }
    public int CommandIndex { get; set; }
    public int Length { get; set; }

    public void Initialise(TextReader reader)
    {
        StartIndex = (reader != null) ? int.Parse(ParsingHelpers.ReadWord(reader)) : 0;
        Length = (reader != null) ? int.Parse(ParsingHelpers.ReadWord(reader)) : 0;
        CommandIndex = (reader != null) ? int.Parse(ParsingHelpers.ReadWord(reader)) : 0;
    }

    public string Serialize(bool serverSave)
    {
        // A server save stores command index 0, so reloading it starts the section from its first
        // command.
        int commandIndex = serverSave ? 0 : CommandIndex;
        return StartIndex + " " + Length + " " + commandIndex + " ";
    }
}
