/// <summary>
/// One day of the story: its tasks and the sequences between them, loaded from Resources
/// "Day_%04d". fileMd5 identifies the graph's content.
/// </summary>
public class DayGraph : SequenceBaseGraph
{
    public string fileMd5;
}
