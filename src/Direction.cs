using Utility;
using UnityEngine;

/// <summary>
/// 方向處理類別
/// </summary>
public class Direction {

}
