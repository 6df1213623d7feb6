/*
 * Debug behaviour that, on Start, serializes the assigned win condition through Serializer and
 * logs the result.
 */
using Pelmelio.Core.Data.Condition;
using Pelmelio.Serialization;
using UnityEngine;

public class TestFindCustomSerializer : MonoBehaviour
{
    public AbstractWinCondition winCondition;

    void Start()
    {
        ISerializableObject serializableCondition = Serializer.Serialize(winCondition);
        Debug.Log(serializableCondition);
    }
}
