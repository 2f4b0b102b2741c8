/*
 * Reads and writes the system clipboard through Unity's non-public static
 * GUIUtility.systemCopyBuffer property, found by reflection.
 */
using UnityEngine;
using System.Reflection;

public class ClipboardHelper 
{
    /// <summary>
    /// Cached after the first successful lookup; a failed lookup throws and is tried again on the
    /// next access.
    /// </summary>
    private static PropertyInfo m_systemCopyBufferProperty = null;

    private static PropertyInfo GetSystemCopyBufferProperty()
    {
        if (m_systemCopyBufferProperty == null)
        {
            System.Type t = typeof(GUIUtility);
            m_systemCopyBufferProperty = t.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);
            if (m_systemCopyBufferProperty == null)
                throw new System.Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
        }

        return m_systemCopyBufferProperty;
    }

    public static string clipBoard
    {
        get
        {
            PropertyInfo p = GetSystemCopyBufferProperty();
            return (string)p.GetValue(null, null);   // static, no-params
        }
        set
        {
            PropertyInfo p = GetSystemCopyBufferProperty();
            p.SetValue(null, value, null);           // static, no-params
        }
    }
}
