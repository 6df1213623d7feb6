/*
 * Serializable value for a scene's name, path and build index. Private setters make it read-only
 * outside the struct.
 */
using UnityEngine;

[System.Serializable]
public struct SceneReference
{
    [UnityEngine.SerializeField]
    private string m_Name;
    [UnityEngine.SerializeField]
    private string m_Path;
    [UnityEngine.SerializeField]
    private int m_BuildIndex;

    public string name { get { return m_Name; } private set { m_Name = value; } }
    public string path { get { return m_Path; } private set { m_Path = value; } }
    public int buildIndex { get { return m_BuildIndex; } private set { m_BuildIndex = value; } }
    /// <summary>
    /// Any negative build index counts as not in the build.
    /// </summary>
    public bool isInBuild { get { return buildIndex >= 0; } }
}
