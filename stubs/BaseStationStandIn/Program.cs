// Stand-in for the base station's firmware update service: listens on 127.0.0.1:6099 and
// speaks the protocol of 003_TouchSocket's fw_update dialog.
//   start  7A A1 <len:4 BE> <sum:2 BE>   -> (erase) 7A A1 00 01
//   data   7A A2 <seq> 00 <1024 bytes>   -> 7A A2 <seq> 01
//   end    7A A3 00 79                   -> 7A A3 00 01 (00 when length or sum differ)
// At the end it keeps the image trimmed to the announced length, writes it to a file and
// prints whether length and 16-bit sum match the start frame.
// Usage: BaseStationStandIn [output file] [--error-at N] [--silent-at N]
//   --error-at N   report a write error (7A A4 N 00) for data block N before its reply
//   --silent-at N  stop answering from data block N on
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

static class Program
{
    static string output = "received.bin";
    static int errorAt = -1, silentAt = -1;

    static void Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--error-at") errorAt = int.Parse(args[++i]);
            else if (args[i] == "--silent-at") silentAt = int.Parse(args[++i]);
            else output = args[i];
        }
        var listener = new TcpListener(IPAddress.Loopback, 6099);
        listener.Start();
        Console.WriteLine("base station stand-in listening on 127.0.0.1:6099, image file " + Path.GetFullPath(output));
        while (true)
        {
            using (var client = listener.AcceptTcpClient())
            {
                client.NoDelay = true;
                Console.WriteLine("connected: " + client.Client.RemoteEndPoint);
                try { Serve(client.GetStream()); }
                catch (IOException ex) { Console.WriteLine("connection lost: " + ex.Message); }
                Console.WriteLine("disconnected");
            }
        }
    }

    static void Serve(NetworkStream stream)
    {
        var image = new MemoryStream();
        int announcedLength = 0, announcedSum = 0, block = 0;
        bool silent = false;
        var head = new byte[2];
        while (ReadExactly(stream, head, 1))
        {
            if (head[0] != 0x7A) { Console.WriteLine("skipped byte " + head[0].ToString("X2")); continue; }
            if (!ReadExactly(stream, head, 1)) return;
            switch (head[0])
            {
                case 0xA1:
                    var start = new byte[6];
                    if (!ReadExactly(stream, start, 6)) return;
                    announcedLength = (start[0] << 24) | (start[1] << 16) | (start[2] << 8) | start[3];
                    announcedSum = (start[4] << 8) | start[5];
                    image = new MemoryStream();
                    block = 0;
                    Console.WriteLine("start: length " + announcedLength + ", sum " + announcedSum + "; erasing");
                    Thread.Sleep(1000);
                    Reply(stream, 0xA1, 0x00);
                    break;
                case 0xA2:
                    var data = new byte[2 + 1024];
                    if (!ReadExactly(stream, data, data.Length)) return;
                    image.Write(data, 2, 1024);
                    Console.WriteLine("block " + block + " (seq " + data[0] + ")");
                    if (block == silentAt) silent = true;
                    if (block == errorAt)
                    {
                        stream.Write(new byte[] { 0x7A, 0xA4, data[0], 0x00 }, 0, 4);
                        Console.WriteLine("reported a write error");
                        Thread.Sleep(200);
                    }
                    if (!silent) Reply(stream, 0xA2, data[0]);
                    block++;
                    break;
                case 0xA3:
                    var end = new byte[2];
                    if (!ReadExactly(stream, end, 2)) return;
                    bool match = Finish(image, announcedLength, announcedSum);
                    if (!silent) Reply(stream, 0xA3, 0x00, match ? (byte)0x01 : (byte)0x00);
                    break;
                default:
                    Console.WriteLine("unknown command " + head[0].ToString("X2"));
                    break;
            }
        }
    }

    static bool Finish(MemoryStream image, int announcedLength, int announcedSum)
    {
        var bytes = image.ToArray();
        if (bytes.Length > announcedLength) Array.Resize(ref bytes, announcedLength);
        File.WriteAllBytes(output, bytes);
        int sum = 0;
        foreach (var b in bytes) sum += b;
        sum &= 0xFFFF;
        Console.WriteLine("end: wrote " + bytes.Length + " bytes to " + output);
        Console.WriteLine("length " + bytes.Length + " / announced " + announcedLength + ": " + (bytes.Length == announcedLength ? "match" : "MISMATCH"));
        Console.WriteLine("sum " + sum + " / announced " + announcedSum + ": " + (sum == announcedSum ? "match" : "MISMATCH"));
        return bytes.Length == announcedLength && sum == announcedSum;
    }

    static void Reply(NetworkStream stream, byte command, byte seq, byte status = 0x01)
    {
        stream.Write(new byte[] { 0x7A, command, seq, status }, 0, 4);
    }

    static bool ReadExactly(Stream stream, byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }
}
