using System.Collections.Generic;

namespace KingdomsRealm
{
    /// <summary>
    /// The verdict of an evaluator, taken when it is built: whether the action can be done now
    /// (CanPerform), whether the cell offers it at all (Capable), the first reason why not, and
    /// the cells to show or pan to. With includeAllErrors, ConditionResults lists every condition
    /// the evaluator checked, met or not; otherwise it is empty.
    /// </summary>
    public class PlayerActionEvaluatorResult
    {
        public PlayerActionEvaluatorResult(PlayerActionEvaluator evaluator, bool includeAllErrors)
        {
            ConditionResults = new List<EvaluatorConditionResult>();
            CanPerform = evaluator.Evaluate(includeAllErrors ? ConditionResults : null) == EvaluationResult.Pass;
            Capable = evaluator.Capable;
            FirstError = evaluator.FirstError;
            BlockingCells = evaluator.BlockingCells;
            BlockingLower = evaluator.BlockingLower;
            PanToOnFail = evaluator.PanToOnFail;
        }

        public bool                           CanPerform       { get; private set; }
        public bool                           Capable          { get; private set; }
        public string                         FirstError       { get; private set; }
        public HashSet<GridCell>              BlockingCells    { get; private set; }
        public bool                           BlockingLower    { get; private set; }
        public GridCell                       PanToOnFail      { get; private set; }
        public List<EvaluatorConditionResult> ConditionResults { get; private set; }
    }
}
