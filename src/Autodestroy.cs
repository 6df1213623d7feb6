using UnityEngine;

/// <summary>Removes its GameObject lifeTime seconds after it starts.</summary>
public class Autodestroy : MonoBehaviour
{
    public float lifeTime = 1f;

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }
}
