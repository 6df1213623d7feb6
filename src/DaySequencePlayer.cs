using System.Linq;

/// <summary>
/// Plays the day's graph on the map and keeps the open steps in the savegame, so that the day goes
/// on where it was left. It moves the map's FSM as the day goes: to the sequence state while a step
/// other than a task plays, back to idle when only tasks wait for the player, and to the day's end
/// when no step is left.
/// </summary>
public class DaySequencePlayer : SequencePlayer
{
    private bool handOver;

    /// <summary>
    /// Opens the saved steps (indices into the graph's nodes), or the graph's start steps when
    /// nothing is saved. On a new day past day 0 the map's Enter state calls this once the new-day
    /// card has shown and leaves the next state to the player: the daily reward when the day opens
    /// on tasks.
    /// </summary>
    public void Run(DayGraph _graph, int[] _openNodeIdxs)
    {
        handOver = _openNodeIdxs == null && ToscanaBlackboard.Instance.savegame.CurrentDay > 0;
        Run(_graph, _openNodeIdxs == null
            ? _graph.StartNodes
            : _openNodeIdxs.Select(idx => (SequenceBaseNode)_graph.nodes[idx]));
        handOver = false;
    }

    public TaskNode[] GetOpenTasks()
    {
        return openNodes.OfType<TaskNode>().ToArray();
    }

    public TaskNode GetOpenTaskWithId(string _id)
    {
        return GetOpenTasks().FirstOrDefault(node => node.task.id == _id);
    }

    protected override void OnNodesChanged()
    {
        var savegame = ToscanaBlackboard.Instance.savegame;
        savegame.OpenNodesIDs = openNodes.Select(node => node.NodeGuid).ToList();
        savegame.Save();

        base.OnNodesChanged();

        var map = SceneSingleton<MapFSM>.Instance;
        var state = map.fsm.currentState;
        if (openNodes.Count == 0)
        {
            map.fsm.ChangeState(map.stateDayEnd);
        }
        else if (openNodes.Any(node => !(node is TaskNode)))
        {
            if (state != map.stateSequence && state != map.stateEdit)
            {
                map.fsm.ChangeState(map.stateSequence);
            }
        }
        else if (state == map.stateSequence)
        {
            map.fsm.ChangeState(map.stateIdle);
        }
        else if (state == map.stateEnter && handOver)
        {
            map.fsm.ChangeState(map.stateDailyReward);
        }
    }
}
