using System.Text.RegularExpressions;

namespace CymeVelCoreStructure.FunctionalSubsystems.LocalDBManagement
{
    /// <summary>
    /// Lets through the names that match a wildcard pattern ('*' and '?'), ignoring case.
    /// </summary>
    public class WildcardFileFilter : IFileFilter
    {
        private readonly Regex _regex;

        public WildcardFileFilter(long id, string pattern)
        {
            Id = id;
            _regex = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
        }

        public long Id { get; private set; }

        public bool Allow(string name)
        {
            return _regex.IsMatch(name);
        }
    }
}
