namespace 隧道施工人员安全管理系统_WEB_.Device.AccessDevice;

public enum IrCmd
{
    /// <summary>
    /// OpenDoor and CloseDoor take 1 and 2 from declaration order, so inserting members shifts
    /// their values.
    /// </summary>
    HeartBeat = 0, // 心跳
    OpenDoor, // 开锁
    CloseDoor, // 关锁
}
