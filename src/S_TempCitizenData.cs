/*
 * Temporary citizen values: an attribute record and current hit points.
 */
using UnityEngine;

public class S_TempCitizenData{
    public S_CharAttr citizenAttr;
    public int hp;
}
