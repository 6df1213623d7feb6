namespace Pelmelio.Core.Finder
{
    /// <summary>Which possible move a hint shows.</summary>
    public enum MatchSelectionMode
    {
        FIRST,
        RANDOM,
        BEST
    }
}
