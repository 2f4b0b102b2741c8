/*
 * Reads typed fields either from a LitJson JsonData object or from a JsonData2 map. It returns 0,
 * 0.0f, false or an empty string when the field is absent or its text won't parse. The JsonData2
 * overloads only forward to that class's getters, so both paths share the same defaults.
 */
using System;
using LitJson;

// Additional Tools for Parse JsonString

public static class ParseTools
{
    public static int ParseInt(JsonData values, string FieldName)
    {
        // Checks membership first. A present value is turned into text with ToString and then
        // parsed, so a JSON number 7 becomes "7" and then 7.
        if (values.Keys.Contains(FieldName))
        {                      
            int value;
            string jsonString = values[FieldName].ToString();
            int.TryParse(jsonString, out value);

            return value;
        }
        
        return 0;
    }

    public static float ParseFloat(JsonData values, string FieldName)
    {
        if (values.Keys.Contains(FieldName))
        {
            float value;
            string jsonString = values[FieldName].ToString();
            float.TryParse(jsonString, out value);

            return value;
        }

        return 0.0f;
    }

    public static bool ParseBool(JsonData values, string FieldName)
    {
        if (values.Keys.Contains(FieldName))
        {
            string tmpString = values[FieldName].ToString();
            
            bool value = false;
            // A JSON boolean turns into "True" or "False" through ToString, which Boolean.TryParse
            // accepts. Other text goes through the integer fallback, where any non-zero number
            // means true.
            if (Boolean.TryParse(tmpString, out value))
                return value;
            else
            {
                int isBool = 0;
                int.TryParse(tmpString, out isBool);

                return isBool != 0 ? true : false;
            }
        }

        return false;
    }

    public static string ParseString(JsonData values, string FieldName)
    {
        if (values.Keys.Contains(FieldName))
        {           
            return values[FieldName].ToString();
        }

        return string.Empty;
    }

    public static int ParseInt(JsonData2 values, string FieldName)
    {
        return values.GetInt(FieldName);
    }

    public static float ParseFloat(JsonData2 values, string FieldName)
    {
        return values.GetFloat(FieldName);

    }

    public static bool ParseBool(JsonData2 values, string FieldName)
    {
        return values.GetBool(FieldName);

    }

    public static string ParseString(JsonData2 values, string FieldName)
    {
        return values.GetString(FieldName);

    }
}
