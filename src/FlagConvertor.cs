/*
 * Packs the public fields of a flag object, each read as a bool, into the bits of an int, and
 * unpacks an int back into those fields, taking fields in the order GetFields returns them.
 */
using UnityEngine;

public static class FlagConvertor
{
    public static int BitToInt<T>(T sFlag)
    {
        int pow = 1;
        int tempData = 0;

        foreach (System.Reflection.FieldInfo item in sFlag.GetType().GetFields())
        {
            // A public field that does not hold a bool throws InvalidCastException here.
            if ((bool)item.GetValue(sFlag))
                tempData |= pow;

            pow <<= 1;
        }

        return tempData;
    }

    public static void IntToBit<T>(int iValue, ref T sFlag)
    {
        int pow = 1;
        // Boxing lets SetValue change a struct in place; the cast at the end copies it back into
        // sFlag.
        object boxedFlag = sFlag;

        foreach (System.Reflection.FieldInfo item in boxedFlag.GetType().GetFields())
        {
            if ((iValue & pow) == 1)
                item.SetValue(boxedFlag, true);
            else
                item.SetValue(boxedFlag, false);

            // Shifting moves the next flag bit down to bit 0, so pow stays 1.
            iValue >>= 1;
        }

        sFlag = (T)boxedFlag;
    }
}
