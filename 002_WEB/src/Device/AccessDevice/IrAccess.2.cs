using TouchSocket.Core;
using TouchSocket.Sockets;
using System.Threading.Tasks;
using System.Timers;
using log4net;
using 隧道施工人员安全管理系统_WEB_.Data;

namespace 隧道施工人员安全管理系统_WEB_.Device.AccessDevice
{
	/// <summary>
	/// IR access class
	/// </summary>
	public class IrAccess
	{
		/// <summary>
		/// Tag client object
		/// </summary>
		private TcpClient tcpClient = new TcpClient();
		/// <summary>
		/// Get or set the IP address
		/// </summary>
		public string Ip { get; set; }
		/// <summary>
		/// Port
		/// </summary>
		private int Port { get; set; }
		/// <summary>
		/// Host
		/// </summary>
		private string Host { get; set; }
		/// <summary>
		/// Interlock time
		/// </summary>
		private int InterlockTime { get; set; }
		/// <summary>
		/// Device model class
		/// </summary>
		private AccessDeviceDataInfo AccessDeviceDataInfo = new AccessDeviceDataInfo();
		private int result;
		/// <summary>
		/// Timer
		/// </summary>
		private System.Timers.Timer ConnectTimer = new System.Timers.Timer(1000);

    /// <summary>
    /// Initialization
    /// </summary>
    public IrAccess(AccessDeviceDataInfo Pddi)
		{
			
		}

		public void Close()
		{
			
		}


		public void StartClientConnect()
		{
			
		}

		/// <summary>
		/// Matches ElapsedEventHandler so it can be attached to ConnectTimer.Elapsed. That event
		/// fires every 1000 ms on a thread-pool thread, so this code can overlap with the TCP
		/// callbacks.
		/// </summary>
		private void Connect(object source, ElapsedEventArgs e)
		{
			
		}



    /// <summary>
    /// The TCP handlers return Task to match TouchSocket's asynchronous event signatures.
    /// </summary>
    private Task TcpClient_Received(ITcpClient client, ReceivedDataEventArgs e)
		{
		
			return Task.CompletedTask;
		}
    private Task TcpClient_Closed(ITcpClient client, ClosedEventArgs e)
		{
			
			return Task.CompletedTask;
		}

    private Task TcpClient_Connected(ITcpClient client, ConnectedEventArgs e)
		{
			
			return Task.CompletedTask;
		}

    private void SendCmd(IrCmd d)
		{
			
		}

		private byte CalculateChecksum(byte[] data, int len)
		{
			return 0;
		}
	}
}
