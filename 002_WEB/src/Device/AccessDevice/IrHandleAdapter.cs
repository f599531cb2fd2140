using TouchSocket.Sockets;

namespace 隧道施工人员安全管理系统_WEB_.Device.AccessDevice
{
    /// <summary>
    /// Stream adapter that IrAccess hands to its client: received data
    /// pass through as they come; IrAccess splits the frames itself.
    /// </summary>
    public class IrHandleAdapter : SingleStreamDataHandlingAdapter
    {
        public int MaxPackageSize { get; }

        public IrHandleAdapter(int maxPackageSize)
        {
            MaxPackageSize = maxPackageSize;
        }
    }
}
