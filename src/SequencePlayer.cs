using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays a graph of steps: its start steps first, then each completed step's next steps, until no
/// step is open. Actions enqueued while a graph plays run once it has completed.
/// </summary>
public class SequencePlayer : MonoBehaviour
{
    public event Action<SequencePlayer> OnSequenceGraphStarted;
    public event Action<SequencePlayer, SequenceBaseGraph> OnSequenceGraphCompleted;

    public List<SequenceBaseNode> openNodes = new List<SequenceBaseNode>();

    /// <summary>The graph playing; null when none is.</summary>
    public SequenceBaseGraph CurrentGraph { get; private set; }

    private readonly Queue<Action> queuedActions = new Queue<Action>();
    private int changing;

    public void Run(SequenceGraph _graph)
    {
        Run(_graph, _graph.StartNodes);
    }

    public void EnqueueAction(Action _action)
    {
        if (CurrentGraph == null)
        {
            _action.SafeInvoke();
        }
        else
        {
            queuedActions.Enqueue(_action);
        }
    }

    protected void Run(SequenceBaseGraph _graph, IEnumerable<SequenceBaseNode> _nodes)
    {
        CurrentGraph = _graph;
        openNodes.Clear();
        OnSequenceGraphStarted.SafeInvoke(this);
        Change(() =>
        {
            foreach (var node in _nodes.ToList())
            {
                Open(node);
            }
        });
    }

    /// <summary>
    /// Called once the open steps have changed (steps completing at once inside a change count as
    /// part of it); with none left the graph has completed.
    /// </summary>
    protected virtual void OnNodesChanged()
    {
        if (openNodes.Count == 0 && CurrentGraph != null)
        {
            var graph = CurrentGraph;
            CurrentGraph = null;
            OnSequenceGraphCompleted.SafeInvoke(this, graph);
            while (queuedActions.Count > 0 && CurrentGraph == null)
            {
                queuedActions.Dequeue().SafeInvoke();
            }
        }
    }

    private void Open(SequenceBaseNode _node)
    {
        openNodes.Add(_node);
        _node.Play(() => Close(_node));
    }

    private void Close(SequenceBaseNode _node)
    {
        if (!openNodes.Contains(_node))
        {
            return;
        }
        Change(() =>
        {
            openNodes.Remove(_node);
            foreach (var next in _node.NextNodes)
            {
                Open(next);
            }
        });
    }

    private void Change(Action _change)
    {
        changing++;
        _change();
        changing--;
        if (changing == 0)
        {
            OnNodesChanged();
        }
    }
}
