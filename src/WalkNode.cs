using System;

/// <summary>
/// A step where a character walks the NavMesh to a place of the map; it completes on arrival.
/// </summary>
public class WalkNode : SequenceBaseNode
{
    [SceneComponentRef(typeof(MeshWalker))]
    public string walkerRef;
    [SceneComponentRef]
    public string targetRef;

    protected override void PlayImp(Action _onComplete)
    {
        var walker = UniqueIdManager.Instance[walkerRef].GetComponent<MeshWalker>();
        walker.MoveTo(UniqueIdManager.Instance[targetRef], _onComplete);
    }
}
