namespace Utils
{
    /// <summary>
    /// The user the program works for.
    /// </summary>
    public interface ILoggedUserContext
    {
        /// <summary>
        /// The user's sid.
        /// </summary>
        string Sid { get; }
    }
}
