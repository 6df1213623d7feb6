using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XNode;

/// <summary>
/// A step of a day or of a sequence, as a node of its graph: it plays, and when it completes the
/// steps connected to its exit play next. Steps whose enter has no connection start the graph.
/// </summary>
public abstract class SequenceBaseNode : Node
{
    [Serializable]
    public class Connection
    {
    }

    [Input] public Connection enter;
    [Output] public Connection exit;

    [SerializeField]
    private string nodeGuid;

    /// <summary>The node's lasting id, by which saved progress names it.</summary>
    public string NodeGuid
    {
        get { return nodeGuid; }
    }

    public bool IsStart
    {
        get { return !GetInputPort("enter").IsConnected; }
    }

    public IEnumerable<SequenceBaseNode> NextNodes
    {
        get { return GetOutputPort("exit").GetConnections().Select(port => port.node).OfType<SequenceBaseNode>(); }
    }

    public void Play(Action _onComplete)
    {
        PlayImp(_onComplete);
    }

    /// <summary>What the step does; it calls _onComplete when it is over.</summary>
    protected virtual void PlayImp(Action _onComplete)
    {
        _onComplete.SafeInvoke();
    }

    public virtual bool Validate()
    {
        return !string.IsNullOrEmpty(nodeGuid);
    }
}
