using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using log4net;
using TouchSocket.Core;
using TouchSocket.Sockets;
using Newtonsoft.Json;


namespace 隧道施工人员安全管理系统_WEB_.Device.AoaDevice
{
	/// <summary>
	/// Defines a structure for holding location information.
	/// </summary>
	public readonly struct LocationInfo
	{
		/// <summary>
		/// Gets the base ID.
		/// </summary>
		public int BaseId { get; }
		/// <summary>
		/// Base station X coordinate value.
		/// </summary>
		public double BaseX { get; }
		/// <summary>
		/// Base station Y coordinate value.
		/// </summary>
		public double BaseY { get; }
		/// <summary>
		/// Base station Z coordinate value.
		/// </summary>
		public double BaseZ { get; }
		/// <summary>
		/// Distance value.
		/// </summary>
		public double Distance { get; }
		/// <summary>
		/// Arrival angle value.
		/// </summary>
		public ushort Angle { get; }
		/// <summary>
		/// Figure of merit value.
		/// </summary>
		public byte Fom { get; }
		/// <summary>
		/// Signal strength value.
		/// </summary>
		public sbyte Rssi { get; }
		/// <summary>
		/// time value
		/// </summary>
		public long Time { get; }
		/// <summary>
		/// Initializes a new instance of the <see cref="LocationInfo"/> struct.
		/// </summary>
		/// <param name="base_id">The base station ID.</param>
		/// <param name="distance">The distance value in cm.</param>
		/// <param name="angle">The angle  value in rad.</param>
		/// <param name="fom">The FOM value.</param>
		/// <param name="rssi">The RSSI value in dBm.</param>
		public LocationInfo(int base_id, double distance, ushort angle, byte fom, sbyte rssi) : this()
		{
			// Chaining to this() zeroes every property first, so BaseX, BaseY, BaseZ and Time stay
			// 0 here. Without it, this C# version would require every auto-property to be assigned
			// before the constructor returns.
			BaseId = base_id;
			Distance = distance;
			Angle = angle;
			Fom = fom;
			Rssi = rssi;
		}
	}

	/// <summary>
	/// Defines a structure for holding position results.
	/// </summary>
	public readonly struct PositionResult
	{
		/// <summary>
		/// The X-coordinate of the position result.
		/// </summary>
		public double X { get; }
		/// <summary>
		/// The Y-coordinate of the position result.
		/// </summary>
		public double Y { get; }
		/// <summary>
		/// Initializes a new instance of the <see cref="PositionResult"/> struct.
		/// </summary>
		/// <param name="x">The X cordinate value.</param>
		/// <param name="y">The Y cordinate value.</param>
		public PositionResult(double x, double y)
		{
			// Both values are fixed at construction because the struct is readonly; to change a
			// position, build a new PositionResult.
			X = x;
			Y = y;
		}
	}

	/// <summary>
	/// Custom responsible class
	/// </summary>
	static public class LC_Aoa
	{
		/// <summary>
		/// One static server is shared by the whole process, so Start and Close act on the same
		/// instance every caller sees.
		/// </summary>
		public static TcpService TcpServer;
		/// <summary>
		/// Keyed by an int id, while ClientManager.Id is a string. The concurrent map lets several
		/// threads add and remove entries without an outer lock.
		/// </summary>
		public static ConcurrentDictionary<int, ClientManager> ClientList = new ConcurrentDictionary<int, ClientManager>();
		/// <summary>
		/// Keyed by string, with a DateTime recorded per entry rather than a ClientManager.
		/// </summary>
		public static ConcurrentDictionary<string, DateTime> NoCheckClientList = new ConcurrentDictionary<string, DateTime>();

		/// <summary>
		///  Get base station id command
		/// </summary>
		public static byte[] GetBaseIdCommand = { 0x55, 0xAA, 0x04, 0x81, 0x00, 0x00, 0x00, 0xBB };

		public static void Start()
		{

		}

		public static void Close()
		{

		}


		/// <summary>
		/// 收到数据的处理方法
		/// </summary>
		/// <param name="client">客户端对象</param>
		/// <param name="e">收到数据的参数</param>
		private static Task Received(TcpSessionClient client, ReceivedDataEventArgs e)
		{

			// Returning the cached completed task fits TouchSocket's Task-based event delegate
			// without an async state machine.
			return Task.CompletedTask;
		}



		/// <summary>
		/// 客户端对象值断开时的处理方法
		/// </summary>
		/// <param name="client">客户端对象</param>
		/// <param name="e">断开连接的参数</param>
		private static Task Closed(TcpSessionClient client, ClosedEventArgs e)
		{

			return Task.CompletedTask;
		}

		/// <summary>
		/// 客户端连接时的处理方法， 可以在这里做一些客户端的清理工作
		/// </summary>
		/// <param name="client">客户端对象</param>
		/// <param name="e">客户端对象连接是的参数</param>
		private static Task Connected(TcpSessionClient client, ConnectedEventArgs e)
		{

			return Task.CompletedTask;
		}

		/// <summary>
		/// 绑定客户端对象
		/// </summary>
		private static bool BindingId(int id, string client_id)
		{


			return true;
		}
	}
  /// <summary>
  /// Per-client record of an id and two timestamps, one set at connect and one for HBTime.
  /// </summary>
  public class ClientManager
  {
    private string id;
    private DateTime connect_time;
    private DateTime hb_time;

    /// <summary>
    /// Get set id value
    /// </summary>
    public string Id { get => id; set => id = value; }
    /// <summary>
    /// Get set connect value.
    /// </summary>
    public DateTime ConnectTime { get => connect_time; set => connect_time = value; }
    /// <summary>
    /// Get set hb value
    /// </summary>
    public DateTime HBTime { get => hb_time; set => hb_time = value; }
  }
}
