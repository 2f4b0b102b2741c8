/*
 * Declares I_GameDB, an abstract class that has no members of its own.
 */
using LitJson;
using UnityEngine;

public abstract class I_GameDB {

}
