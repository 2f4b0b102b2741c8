/*
 * Three parallel five-slot arrays holding template ID, end time and progress per event.
 */
using UnityEngine;
using System;

public class S_EventData{
    public int[] tmpID = new int[5];
    public DateTime[] endTime = new DateTime[5];
    public int[] progress = new int[5];
}
