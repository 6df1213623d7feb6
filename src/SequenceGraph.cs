using System.Collections.Generic;
using System.Linq;
using XNode;

/// <summary>
/// A graph of steps (SequenceBaseNode) that a SequencePlayer plays.
/// </summary>
public abstract class SequenceBaseGraph : NodeGraph
{
    public IEnumerable<SequenceBaseNode> StartNodes
    {
        get { return nodes.OfType<SequenceBaseNode>().Where(n => n.IsStart); }
    }
}

/// <summary>
/// A scripted sequence played on the map, e.g. the one a completed task starts.
/// </summary>
public class SequenceGraph : SequenceBaseGraph
{
}
