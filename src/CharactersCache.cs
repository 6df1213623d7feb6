using UnityEngine;

/// <summary>
/// The characters of the map scene.
/// </summary>
public class CharactersCache : SceneSingleton<CharactersCache>
{
    public GameObject mainCharacter;

    public GameObject MainCharacter()
    {
        return mainCharacter;
    }
}
