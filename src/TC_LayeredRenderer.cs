using UnityEngine;

/// <summary>The view of a tile with layers; hitParticles[n] plays when the tile is hit down to n layers.</summary>
public class TC_LayeredRenderer : TC_TileView
{
    public GameObject[] hitParticles = new GameObject[0];
}
