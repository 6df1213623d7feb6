/*
 * Makes a layered chapter photo match the skins chosen for items customized in the current day's
 * sequence. Under baseTransform, such an item has a child named after it, whose children are named
 * by skin index; only the selected one stays active.
 */
using UnityEngine;

public class UIChapterLayeredPhoto : MonoBehaviour
{
    public Transform baseTransform;

    
    void Awake()
    {
        // Falls back to a child named Base when none is assigned.
        if(baseTransform == null)
        {
            baseTransform = transform.Find("Base");
        }
    }

    void Start()
    {
        // Iterate over the nodes in the graph
        foreach (var node in SceneSingleton<MapFSM>.Instance.daySequencePlayer.CurrentGraph.nodes)
        {
            if (node is SequenceLoaderNode)
            {
                // Iterate over sequence's nodes
                foreach (var sequenceNode in (node as SequenceLoaderNode).sequenceGraph.nodes)
                {
                    if (sequenceNode is CustomizeItemNode)
                    {
                        // Take the item
                        CustomizableItem item = (sequenceNode as CustomizeItemNode).Item;
                        if (item.HasMultipleSkins)
                        {
                            // Search this customizable item in the photo
                            Transform itemInPhoto = baseTransform.Find(item.name);
                            if (itemInPhoto != null)
                            {
                                // Activate the child with the matching skin index
                                foreach (Transform child in itemInPhoto)
                                {
                                    // Example: with SelectedSkinIdx 2, only the child named 2 is
                                    // active. Single-skin items and items missing from the photo
                                    // are left untouched.
                                    child.gameObject.SetActive(child.name == item.SelectedSkinIdx.ToString());
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
