namespace Utils.Chronic
{
    /// <summary>
    /// How often a servant runs.
    /// </summary>
    public enum ChronType
    {
        Periodical
    }

    /// <summary>
    /// When a servant rests: the interval always counts from the end of its last run.
    /// </summary>
    public enum ServantRestDelayStrategy
    {
        Always
    }
}
