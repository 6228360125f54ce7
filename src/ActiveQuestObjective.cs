using System.IO;

/// <summary>
/// The progress of one objective of an active quest. The saved state is
/// "instruction targetCount counter complete" ("x" for an empty instruction): the client rebuilds
/// objectives as placeholders, so their text and target come with the progress.
/// </summary>
public class ActiveQuestObjective
{
    private int  m_counter;
    private bool m_complete;

    public ActiveQuestObjective(QuestObjective objective, TextReader reader, int version)
    {
        ObjectiveData = objective;
        Instruction = objective.Instruction;
        TargetCount = objective.TargetCount;
        if (reader != null)
        {
            string instruction = ParsingHelpers.ReadWord(reader);
            Instruction = instruction == "x" ? string.Empty : instruction;
            TargetCount = int.Parse(ParsingHelpers.ReadWord(reader));
            m_counter = int.Parse(ParsingHelpers.ReadWord(reader));
            m_complete = bool.Parse(ParsingHelpers.ReadWord(reader));
        }
        Dirty = true;
    }

    public QuestObjective ObjectiveData { get; set; }
    public string Instruction { get; private set; }
    public int TargetCount { get; private set; }
    public bool Dirty { get; set; }

    public QuestObjectiveType Type
    {
        get { return ObjectiveData.Type; }
    }

    public int Counter
    {
        get { return m_counter; }
        set
        {
            if (m_counter != value)
            {
                m_counter = value;
                Dirty = true;
            }
        }
    }

    public bool Complete
    {
        get { return m_complete; }
        set
        {
            if (m_complete != value)
            {
                m_complete = value;
                Dirty = true;
            }
        }
    }
}
