/// <summary>
/// Holds a master objective's type and value, written as "v,&lt;type&gt;,&lt;value&gt;", or as "x"
/// for null. The array overload advances a shared index, so an objective can be read from inside a
/// longer word list.
/// </summary>
public class MasterObjective
{
    private const string Comma = ",";

    public MasterObjectiveType ObjectiveType;
    public int ObjectiveValue;

    public MasterObjective()
    {
    }

    public MasterObjective(MasterObjectiveType objectiveType, int objectiveValue)
    {
        ObjectiveType = objectiveType;
        ObjectiveValue = objectiveValue;
    }

    public static string Serialize(MasterObjective o)
    {
        if (o == null)
        {
            return "x";
        }

        var s = "v" + Comma;
        s += o.ObjectiveType + Comma;
        s += o.ObjectiveValue + Comma;

        // Remove last comma
        return s.Substring(0, s.Length - 1);
    }

    public static MasterObjective Deserialize(string s)
    {
        var words = s.Trim().Split(Comma[0]);
        var i = 0;
        return Deserialize(words, ref i);
    }

    public static MasterObjective Deserialize(string[] words, ref int i)
    {
        // The first word is a marker. "x" consumes one word and yields null; anything else is
        // taken as present and consumes three words.
        if (words[i++] == "x")
        {
            return null;
        }
            
        var o = new MasterObjective();
        o.ObjectiveType = (MasterObjectiveType) System.Enum.Parse(typeof(MasterObjectiveType), words[i++]);
        o.ObjectiveValue = int.Parse(words[i++]);

        return o;
    }
}
