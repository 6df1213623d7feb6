/*
 * Forwards logging, pause and scene-line drawing calls to UnityEngine.Debug, but only while
 * Match3BoardGameLogic.EnableDebugMessagesStatic is true. The flag is read again on every call, so
 * switching it at runtime takes effect on the very next call with no setup. When the flag is false
 * each method simply returns. The caller has still built its message by then, because C# evaluates
 * arguments before the call.
 */
using System;
using Pelmelio.Core;
using UnityEngine;

public class DebugOn
{
    public static void Log(object message)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.Log(message);
        }
    }

    public static void LogError(object message)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.LogError(message);
        }
    }

    public static void LogWarning(object message)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogException(Exception message)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.LogException(message);
        }
    }

    public static void LogError(object msg, object second)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.LogError(msg);
        }
    }

    public static void LogWarning(object msg, object second)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.LogWarning(msg);
        }
    }

    public static void DebugBreak()
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.DebugBreak();
        }
    }
	/// <summary>
	/// Debug.Break pauses play mode in the editor at the end of the current frame. It has no effect
	/// in a built player.
	/// </summary>
	public static void Break()
	{
		if (Match3BoardGameLogic.EnableDebugMessagesStatic)
		{
			Debug.Break();
		}
	}

    /// <summary>
    /// Draws with Unity's default colour and for a single frame.
    /// </summary>
    public static void DrawLine(Vector3 a, Vector3 b)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.DrawLine(a, b);
        }
    }

    public static void DrawRay(Vector3 origin, Vector3 direction)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.DrawRay(origin, direction);
        }
    }

    /// <summary>
    /// Colour, duration and depth test are passed straight through. With the default zero duration
    /// the line is visible for one frame only.
    /// </summary>
    public static void DrawLine(Vector3 a, Vector3 b, Color color, float duration = 0f, bool depthTest = true)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.DrawLine(a, b, color, duration, depthTest);
        }
    }

    public static void DrawRay(Vector3 origin, Vector3 direction, Color color, float duration = 0f, bool depthTest = true)
    {
        if (Match3BoardGameLogic.EnableDebugMessagesStatic)
        {
            Debug.DrawRay(origin, direction, color, duration, depthTest);
        }
    }
}
