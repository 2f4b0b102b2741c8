/*
 * Holds one map's clear, building and road tile lists and converts them to and from JSON with
 * LitJson. LoadFromFile reads a text asset through Resources and passes its text to ParseJson.
 * SaveToFile serializes the whole object to a text file under the project's data path.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileMapData
{
    public TileMapData()
    {
        clears = new List<S_ClearTile>();
        buildings = new List<S_BuildingTile>();
        roads = new List<S_RoadTile>();
    }

    public bool LoadFromFile()
    {
        string filePath = "Map Data/Map001";
        Debug.Log("Map file:" + filePath + " Loading...");
        TextAsset theTextFile = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
        // A missing asset or empty text returns false and leaves the lists as the constructor made
        // them.
        if (theTextFile == null || theTextFile.text.Length == 0)
        {
            Debug.LogError("無法載入[" + filePath + "]");
            return false;
        }

        ParseJson(theTextFile.text);
        Debug.Log("Map file:" + filePath + " OK.");
        return true;
    }

    public void ParseJson(string JsonString)
    {
        // Deserializes into a temporary instance and copies clears, buildings and roads from it.
        TileMapData mapData = LitJson.JsonMapper.ToObject<TileMapData>(JsonString);
        this.clears = mapData.clears;
        this.buildings = mapData.buildings;
        this.roads = mapData.roads;
    }

    public bool SaveToFile()
    {
        // Resources.Load in LoadFromFile reads this same file, using the path relative to the
        // Resources folder and without the .txt extension.
        string filePath = Application.dataPath + "/Mit Assets/Resources/Map Data/Map001.txt";
        System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath);
        if (sw != null)
        {
            sw.Write(LitJson.JsonMapper.ToJson(this));
            sw.Close();
            return true;
        }

        return false;
    }

    public List<S_ClearTile> clears;
    public List<S_BuildingTile> buildings;
    public List<S_RoadTile> roads;
}
