namespace ZenviRen
{
    public abstract partial class SubObjectiveBase
    {
        /// <summary>
        /// values_ are the goal's parameters from the data, read by each goal (e.g. a turn limit).
        /// </summary>
        protected SubObjectiveBase(string subObjectiveID, string[] values_)
        {
            SubObjectiveID = subObjectiveID;
            values = values_;
        }
    }
}
