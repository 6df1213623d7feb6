using System;

/// <summary>
/// A step that plays a sequence on the map's animations player and completes when it has played;
/// a sequence asked for while another plays waits for it.
/// </summary>
public class SequenceLoaderNode : SequenceBaseNode
{
    public SequenceGraph sequenceGraph;

    protected override void PlayImp(Action _onComplete)
    {
        var player = SceneSingleton<MapFSM>.Instance.animationsSequencePlayer;
        Action<SequencePlayer, SequenceBaseGraph> onCompleted = null;
        onCompleted = (_player, _graph) =>
        {
            if (_graph == sequenceGraph)
            {
                player.OnSequenceGraphCompleted -= onCompleted;
                _onComplete.SafeInvoke();
            }
        };
        player.OnSequenceGraphCompleted += onCompleted;
        player.EnqueueAction(() => player.Run(sequenceGraph));
    }
}
