/// <summary>
/// 市民驻扎操作的数据项
/// </summary>
struct BarrackOperationData
{
    public ENUM_BarrackDeployType DeployType;   // 部署类型
    public int SlotID;                          // 部署位置的部署槽ID
    public int CitizenGUID;                     // 部署的市民guid
    /// <summary>
    /// Within one operation only a single lock for the given citizen takes effect.
    /// </summary>
    public bool AutoLock;                       // 是否具有自动锁定操作。整个操作只有指定市民的一次操作有效
}
