/// <summary>A finer kind of power-up, kept on each power-up beside its PowerupType.</summary>
public enum PowerupSubType
{
    None
}
