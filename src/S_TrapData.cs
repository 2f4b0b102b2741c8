using UnityEngine;

public class S_TrapData{
    /// <summary>
    /// guid runs from 0 in sequence, and a new trap's guid equals the current trap count.
    /// </summary>
    public int guid;		    //guid由0開始依序到TRAP_MAX - 1，新的trap guid永遠等於目前trap總數。
    public int tmpID;  //-1時為空
    /// <summary>
    /// A roadGUID of -1 means the trap is not bound to a road.
    /// </summary>
    public int roadGUID;		//綁的路，沒綁時-1
}
