namespace Utils
{
    /// <summary>
    /// The user the program works for, given by the start.
    /// </summary>
    public class LoggedUserContext : ILoggedUserContext
    {
        public LoggedUserContext(string sid)
        {
            Sid = sid;
        }

        public string Sid { get; private set; }
    }
}
