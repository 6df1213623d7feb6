/*
 * Peels one barrel ring per HideBarrelRing call: it hides the first active ring and spawns the
 * effect at the same index under this object's parent.
 */
using UnityEngine;

public class SpawnSpecialBarrel : MonoBehaviour
{
    public int nLayers;
    public GameObject[] rings;
    public GameObject[] effectsDestroyBarrel;

    public void HideBarrelRing()
    {
        for (int i = 0; i < rings.Length; i++)
        {
            GameObject r = rings[i];
            if (r != null && r.activeSelf)
            {
                GameObject particle = effectsDestroyBarrel[i];
                particle.InstantiateOnParent(this.transform.parent);
                r.SetActive(false);
                // Stopping here limits each call to one ring.
                break;
            }
        }
    }
}
