using TouchSocket.Sockets;

namespace 隧道施工人员安全管理系统_WEB_.Device.KeyAlarm
{
    /// <summary>
    /// UDP adapter that LC_KeyAlarm hands to its session: datagrams up to
    /// the given length pass through whole.
    /// </summary>
    public class MyDataHandlingAdapter : UdpDataHandlingAdapter
    {
        public int MaxPackageSize { get; }

        public MyDataHandlingAdapter(int maxPackageSize)
        {
            MaxPackageSize = maxPackageSize;
        }
    }
}
