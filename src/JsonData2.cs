/*
 * Flattens a JSON string into a map from property name to value text, then serves typed lookups
 * that fall back to zero, false or an empty string instead of throwing. The constructor does all
 * the parsing once, and the getters only read the map.
 */
using System;
using LitJson;
using System.Collections.Generic;


public class JsonData2
{
    //=====[變數宣告區]=================================================================
    Dictionary<string, string> m_JsonKeyValue = new Dictionary<string, string>();
    //=====[函式宣告區]=================================================================
    public JsonData2(string JsonString)
    {
        //Initialization
        JsonReader reader = new JsonReader(JsonString);
        while (reader.Read())
        {
            if (reader.Token.ToString() == "PropertyName")
            {
                string key = reader.Value.ToString();

                // Advances to the value token. When that token opens an object or array, its Value
                // is null, so the key is stored with an empty string.
                reader.Read();

                string value = reader.Value != null ? reader.Value.ToString() : string.Empty;

                m_JsonKeyValue[key] = value;
            }
        }
    }

    public bool hasKey(string FieldName)
    {
        return m_JsonKeyValue.ContainsKey(FieldName);
    }

    public int Count
    {
        get
        {
            return m_JsonKeyValue.Count;
        }
    }
    
    public int GetInt(string FieldName)
    {
        if (!hasKey(FieldName))
            return 0;

        int value;
        string jsonString = m_JsonKeyValue[FieldName];
        // TryParse sets value to 0 on failure, so text such as "12.5" or "" also yields 0.
        int.TryParse(jsonString, out value);

        return value;
    }

    public float GetFloat(string FieldName)
    {
        if (!hasKey(FieldName))
            return 0.0f;

        float value;
        string jsonString = m_JsonKeyValue[FieldName];
        float.TryParse(jsonString, out value);

        return value;
    }

    public bool GetBool(string FieldName)
    {
        if (!hasKey(FieldName))
            return false;

        bool value;
        string tmpString = m_JsonKeyValue[FieldName];
        if (Boolean.TryParse(tmpString, out value))
            return value;
        else
        {
            int isBool = 0;
            // Text that is not a boolean falls back to integer parsing: "2" gives true, while "0"
            // or unparseable text gives false.
            int.TryParse(tmpString, out isBool);

            return isBool != 0 ? true : false;
        }
    }

    public string GetString(string FieldName)
    {
        if (!hasKey(FieldName))
            return string.Empty;

        return m_JsonKeyValue[FieldName];
    }
}
