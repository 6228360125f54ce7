/*
 * Holds a player's friends and turns them into and out of one flat comma-separated string.
 * FriendsDetails writes a marker, a count and then each friend's words. On reading it passes one
 * shared index into FriendDetails.Deserialize, so each friend uses up exactly its own words. Text
 * fields swap commas for semicolons, and "x" stands for null at both levels.
 */
using KingdomsRealm;
using UnityEngine;

public class FriendsDetails
{
    public const int MaxFriendCount = 5;
    private const string Comma = ",";

    public FriendDetails[] Friends;

    /// <summary>
    /// Gets friend by ID, or null if no friend with passed ID is found
    /// </summary>
    public FriendDetails GetFriend(int friendID)
    {
        // Null entries are skipped. If IDs repeat, the first match wins; no match returns null.
        if (Friends == null)
            return null;
        foreach (FriendDetails friend in Friends)
        {
            if (friend != null && friend.ID == friendID)
            {
                return friend;
            }
        }
        return null;
    }

    public string GetFriendName(int friendID)
    {
        FriendDetails friend = GetFriend(friendID);
        return friend != null ? friend.Name : null;
    }

    public static string Serialize(FriendsDetails o)
    {
        if (o == null)
            return "x";
        // Output is "v", then the count (or -1 for a null array), then each friend, with the
        // trailing comma cut off. Two friends give "v,2,<friend>,<friend>"; an empty array gives
        // "v,0".
        string s = "v" + Comma;
        if (o.Friends == null)
        {
            s += "-1" + Comma;
        }
        else
        {
            s += o.Friends.GetLength(0) + Comma;
            foreach (FriendDetails p in o.Friends)
                s += FriendDetails.Serialize(p) + Comma;
        }
        return s.Substring(0, s.Length - 1);
    }

    public static FriendsDetails Deserialize(string s)
    {
        string[] words = s.Trim().Split(',');
        int i = 0;
        return Deserialize(words, ref i);
    }

    public static FriendsDetails Deserialize(string[] words, ref int i)
    {
        // The first word is only checked against "x"; any other word is skipped as the marker. A
        // count of -1 leaves Friends null and 0 gives an empty array. Afterwards i sits just past
        // the last friend's words.
        if (words[i++] == "x")
            return null;
        FriendsDetails o = new FriendsDetails();
        int arraySize = int.Parse(words[i++]);
        if (arraySize >= 0)
        {
            o.Friends = new FriendDetails[arraySize];
            for (int j = 0; j < arraySize; ++j)
                o.Friends[j] = FriendDetails.Deserialize(words, ref i);
        }
        return o;
    }
}

public class FriendDetails
{
    private const string Comma = ",";

    public int ID;
    public string Name;
    
    public string PortraitSerialized;
    public int[] PortraitAttributes
    {
        // Parses PortraitSerialized again on every read and returns null when nothing is stored;
        // CrestAttributes works the same way.
        get { return PortraitSerialized != null ? PortraitConfig.Deserialize(PortraitSerialized).AttributeValues : null; }
    }
    
    public string CrestSerialized;
    public int[] CrestAttributes
    {
        get { return CrestSerialized != null ? CrestConfig.Deserialize(CrestSerialized).AttributeValues : null; }
    }
    
    public int Honour;

    public string PVPRankSerialized;
    public int PvPRank
    {
        get { return PVPRankSerialized != null ? PVPRank.Deserialize(PVPRankSerialized).Rank : 20; }
    }

    public FriendStatus Status;

    public static string Serialize(FriendDetails o)
    {
        if (o == null)
            return "x";
        // Writes eight words: marker, ID, name, portrait, crest, honour, rank text and status
        // name. Deserialize reads them back in the same order.
        string s = "v" + Comma;
        s += o.ID + Comma;
        s += EncodeString(o.Name) + Comma;
        s += EncodeString(o.PortraitSerialized) + Comma;
        s += EncodeString(o.CrestSerialized) + Comma;
        s += o.Honour + Comma;
        s += EncodeString(o.PVPRankSerialized) + Comma;
        s += o.Status + Comma;
        return s.Substring(0, s.Length - 1);
    }

    public static FriendDetails Deserialize(string s)
    {
        string[] words = s.Trim().Split(',');
        int i = 0;
        return Deserialize(words, ref i);
    }

    public static FriendDetails Deserialize(string[] words, ref int i)
    {
        if (words[i++] == "x")
            return null;
        FriendDetails details = new FriendDetails();
        details.ID = int.Parse(words[i++]);
        details.Name = DecodeString(words[i++]);
        details.PortraitSerialized = DecodeString(words[i++]);
        details.CrestSerialized = DecodeString(words[i++]);
        details.Honour = int.Parse(words[i++]);
        details.PVPRankSerialized = DecodeString(words[i++]);
        // Status is parsed back from the enum name that Serialize wrote; an unknown name makes
        // Enum.Parse throw.
        details.Status = (FriendStatus) System.Enum.Parse(typeof(FriendStatus), words[i++]);
        return details;
    }

    private static string EncodeString(string s)
    {
        // Commas become semicolons so a value cannot split into extra words. A value that already
        // holds a semicolon is refused, because DecodeString turns every semicolon back into a
        // comma. Null is written as "x", so a real value of "x" also reads back as null.
        if (s == null)
            return "x";
        else if (s.Contains(";"))
            throw new System.Exception("Nesting too deep");
        else
            return s.Replace(',', ';');
    }

    private static string DecodeString(string s)
    {
        return s == "x" ? null : s.Replace(';', ',');
    }
}
