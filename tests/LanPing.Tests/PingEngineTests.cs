/*
 * Checks that PingEngine.Stop(true) blocks until a slow TCP probe has finished, that it raises
 * Completed once, and that it counts that single probe as sent.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace LanPing.Tests
{
    public class PingEngineTests
    {
        [Fact]
        public void StopWaitsForTheProbeInFlightAndCompletesOnce()
        {
            // Every port TryTcp tries on 127.77.0.9 gets a listener whose accept queue is full, so
            // each connect hangs its 250 ms: one TCP probe takes about 4 s.
            var held = new List<Socket>();
            foreach (int port in new[] { 80, 445, 135, 139, 22, 3389, 443, 8080, 23, 21, 1433, 3306, 5900, 8000, 9100, 5000 })
            {
                var l = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                l.Bind(new IPEndPoint(IPAddress.Parse("127.77.0.9"), port));
                l.Listen(0);
                var c = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                c.Connect(l.LocalEndPoint);
                held.Add(l);
                held.Add(c);
            }
            try
            {
                var engine = new PingEngine { UsingTcpChannel = true };
                int completed = 0;
                engine.Completed += delegate { Interlocked.Increment(ref completed); };
                engine.Start(new[] { "127.77.0.9" }, 32, 100, 200);
                // After 300 ms the first probe is still hanging, so Stop(true) must wait out the
                // rest of its roughly 4 s. No second probe starts, which leaves Sent at 1.
                Thread.Sleep(300);
                engine.Stop(true);
                Assert.Equal(1, completed);
                Assert.Equal(1, engine.Targets[0].Sent);
            }
            finally
            {
                foreach (Socket s in held) s.Close();
            }
        }
    }
}
