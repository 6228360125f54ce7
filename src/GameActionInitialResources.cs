/// <summary>
/// Holds five starting resource amounts and a flag supplied by the caller, and reports them under
/// the single event "Initial_Resources_On_Realm_Load". Each amount goes out under its own
/// "Resource_" key. The flag is sent as an integer under "First_Time": true becomes 1 and false
/// becomes 0. CellsChanged stays at the base value of false.
/// </summary>
public class GameActionInitialResources : GameAction
{
    private readonly int m_golAmount;
    private readonly int m_silver;
    private readonly int m_stone;
    private readonly int m_wood;
    private readonly int m_food;
    private readonly bool m_calledOnTutorialFinished;

    public GameActionInitialResources(int goldAmount, int silver, int stone, int wood, int food, bool calledOnTutorialFinished)
    {
        m_golAmount = goldAmount;
        m_silver = silver;
        m_stone = stone;
        m_wood = wood;
        m_food = food;
        m_calledOnTutorialFinished = calledOnTutorialFinished;
    }

    public override string MetricsID
    {
        get
        {
            return "Initial_Resources_On_Realm_Load";
        }
    }

    public override System.Collections.Generic.Dictionary<string, object> MetricsValues
    {
        get
        {
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>
            {
                {"Resource_Gold", m_golAmount },
                {"Resource_Silver", m_silver },
                {"Resource_Stone", m_stone },
                {"Resource_Wood", m_wood },
                {"Resource_Food", m_food },
                {"First_Time", m_calledOnTutorialFinished ? 1 : 0 }
            };
            return values;
        }
    }
}
