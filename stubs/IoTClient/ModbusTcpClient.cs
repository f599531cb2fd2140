// Replacement of the IoTClient library's surface that this repository's code calls (not served by
// any registry): a Modbus TCP client reading holding registers (function 03) as a 16-bit integer
// or as a float over two registers (big-endian, high word first). Written from the callers
// (002_WEB EMDevice/LC_EMD); not the library itself.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace IoTClient
{
    /// <summary>Outcome of a read: IsSucceed and Value, or the device's error in Err.</summary>
    public class Result<T>
    {
        public bool IsSucceed { get; set; }
        public string Err { get; set; }
        public T Value { get; set; }
    }
}

namespace IoTClient.Clients.Modbus
{
    public class ModbusTcpClient
    {
        readonly string ip;
        readonly int port;
        readonly int timeout;
        Socket socket;
        ushort transactionId;

        public ModbusTcpClient(string ip, int port, int timeout = 1500)
        {
            this.ip = ip;
            this.port = port;
            this.timeout = timeout;
        }

        /// <summary>Opens the connection; throws when the device cannot be reached within the timeout.</summary>
        public void Connect()
        {
            Close();
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = timeout, SendTimeout = timeout };
            IAsyncResult pending = s.BeginConnect(IPAddress.Parse(ip), port, null, null);
            if (!pending.AsyncWaitHandle.WaitOne(timeout))
            {
                s.Close();
                throw new SocketException((int)SocketError.TimedOut);
            }
            try { s.EndConnect(pending); }
            catch { s.Close(); throw; }
            socket = s;
        }

        public void Close()
        {
            socket?.Close();
            socket = null;
        }

        public Result<short> ReadInt16(string address, byte stationNumber = 1, byte functionCode = 3)
        {
            var r = Read(address, stationNumber, functionCode, 1);
            return new Result<short> { IsSucceed = r.IsSucceed, Err = r.Err, Value = r.IsSucceed ? (short)(r.Value[0] << 8 | r.Value[1]) : (short)0 };
        }

        public Result<float> ReadFloat(string address, byte stationNumber = 1, byte functionCode = 3)
        {
            var r = Read(address, stationNumber, functionCode, 2);
            float value = 0;
            if (r.IsSucceed)
            {
                byte[] b = { r.Value[3], r.Value[2], r.Value[1], r.Value[0] };
                value = BitConverter.ToSingle(b, 0);
            }
            return new Result<float> { IsSucceed = r.IsSucceed, Err = r.Err, Value = value };
        }

        /// <summary>
        /// One request (MBAP header, function, start, count) and its answer: the register bytes, or
        /// the exception code the device sent. Socket failures throw.
        /// </summary>
        Result<byte[]> Read(string address, byte stationNumber, byte functionCode, ushort count)
        {
            if (socket == null) Connect();
            ushort start = ushort.Parse(address);
            ushort id = ++transactionId;
            byte[] request = { (byte)(id >> 8), (byte)id, 0, 0, 0, 6, stationNumber, functionCode, (byte)(start >> 8), (byte)start, (byte)(count >> 8), (byte)count };
            socket.Send(request);
            byte[] head = Receive(7);
            int length = head[4] << 8 | head[5];
            byte[] pdu = Receive(length - 1);
            if ((head[0] << 8 | head[1]) != id) throw new IOException("Modbus transaction id mismatch");
            if ((pdu[0] & 0x80) != 0)
            {
                return new Result<byte[]> { IsSucceed = false, Err = "Modbus exception code " + pdu[1] };
            }
            if (pdu[1] != count * 2) throw new IOException("Modbus answer of " + pdu[1] + " bytes for " + count + " registers");
            byte[] data = new byte[count * 2];
            Array.Copy(pdu, 2, data, 0, data.Length);
            return new Result<byte[]> { IsSucceed = true, Value = data };
        }

        byte[] Receive(int n)
        {
            byte[] buffer = new byte[n];
            int got = 0;
            while (got < n)
            {
                int r = socket.Receive(buffer, got, n - got, SocketFlags.None);
                if (r == 0) throw new IOException("Modbus connection closed by the device");
                got += r;
            }
            return buffer;
        }
    }
}
