/*
 * Builds a lookup from file name to a download path, a timestamp and a version, taken from the
 * child elements of an XML node. ParserFromXmlNode must run first to fill the dictionary. After
 * that, the getters return the stored fields, or an empty string for an unknown name, and
 * GetVersionInt turns the version text into a number.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class C_ResourceWebPath
{
    public struct FileInfo
    {
        public string Path;
        public string Time;
        /// <summary>
        /// Holds the same Dir attribute that forms the folder part of Path.
        /// </summary>
        public string Version;
    }

    //**************************************
    Dictionary<string, FileInfo> m_ResourcePath = new Dictionary<string, FileInfo>();

    //**************************************
    //Function
    //**************************************
    public C_ResourceWebPath()
    {
    }

    public int GetSize()
    {
        if (m_ResourcePath != null) {
            return m_ResourcePath.Count;
        }
        return 0;
    }

    public bool ParserFromXmlNode(XmlNode node, string root_url, string ResourceName)
    {
        // Clearing first means each parse replaces all earlier entries; a null node leaves the map
        // empty and returns false.
        m_ResourcePath.Clear();
        if (node == null) return false;
        
        XmlNodeList childNodes = node.ChildNodes;
        foreach(XmlNode n in childNodes)
        {
            //process node
            XmlElement Element = (XmlElement)n;
            string FileName = Element.GetAttribute("Name");
            string Dir      = Element.GetAttribute("Dir");
            string Time = Element.GetAttribute("Time");
            // A missing Time attribute reads as an empty string; it is only logged, and the entry
            // is still stored.
            if (Time.Length == 0) {
                Debug.Log("FileName["+FileName+"] Dir["+Dir+"] FileTime["+Time+"]");
            }

            // Example: root_url "root", ResourceName "R", Dir "1-2" and Name "a.png" give
            // "root/R/1-2/a.png".
            string path = string.Format("{0}/{1}/{2}/{3}", root_url, ResourceName, Dir, FileName);
            // The first element with a given name wins; later duplicates are warned about and
            // skipped.
            if (m_ResourcePath.ContainsKey(FileName))
            {
                Debug.LogWarning("[" + root_url + "]ResourcePath的設定中有重覆的FileName[" + FileName + "]");
                continue;
            }
            FileInfo info = new FileInfo();
            info.Path = path;
            info.Time = Time;
            info.Version = Dir;
            m_ResourcePath.Add(FileName, info);
        }
        return true;
    }

    public string GetPath(string FileName)
    {
        if (m_ResourcePath == null)
        {
            return string.Empty;
        }

        if (m_ResourcePath.ContainsKey(FileName))
        {
            return m_ResourcePath[FileName].Path;
        }
        return string.Empty;
    }

    public string GetTime(string FileName)
    {
        if (m_ResourcePath == null)
        {
            return string.Empty;
        }

        if (m_ResourcePath.ContainsKey(FileName))
        {
            return m_ResourcePath[FileName].Time;
        }
        return string.Empty;
    }

    public string GetVersion(string FileName)
    {
        if (m_ResourcePath == null)
        {
            return string.Empty;
        }

        if (m_ResourcePath.ContainsKey(FileName))
        {
            return m_ResourcePath[FileName].Version;
        }
        return string.Empty;
    }

    public int GetVersionInt(string FileName)
    {
        string version = GetVersion(FileName);
        if (version.Length == 0)
        {
            return 0;
        }

        // Example: "1-02" becomes "102" and parses to 102; text that is still not an integer
        // leaves ver at 0.
        version = version.Replace("-", "");
        int ver = 0; 
        int.TryParse(version, out ver);
        return ver;
    }
}
