namespace ZenviRen.Protocol
{
    /// <summary>
    /// The mission table's columns that the client's mission list reads (Data/DailyMissionData), beside the shaped
    /// protocol fields: the title text key, the feature whose switch can hide the mission, the lowest level that sees
    /// it, and the screen its move button opens (None hides the button).
    /// </summary>
    public partial class DailyMissionData
    {
        public string TitleKey;
        public string Feature;
        public int MinLevel;
        public MVStateModule.State MoveTo;

        /// <summary>
        /// The Objective group's columns by their raw names.
        /// </summary>
        public EvtaRel.ObjectiveType ObjectiveType => Objective.Type;
        public string ObjectiveTarget => Objective.Target;
        public string ObjectiveCondition => Objective.Condition;
        public int ObjectiveCount => Objective.Count;
    }
}
