// Replacement of the TouchSocket library's surface that this repository's code calls
// (namespace TouchSocket.Core): configuration, plugin manager, EasyTask, ByteBlock,
// PackageBehavior and SafeDispose. Written from the callers; not the library itself.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TouchSocket.Sockets;

namespace TouchSocket.Core
{
    /// <summary>Settings handed to a client's Setup.</summary>
    public class TouchSocketConfig
    {
        internal IPHost RemoteIPHost { get; private set; }
        internal List<Action<PluginManager>> PluginActions { get; } = new List<Action<PluginManager>>();

        public TouchSocketConfig SetRemoteIPHost(IPHost host)
        {
            RemoteIPHost = host;
            return this;
        }

        internal IPHost BindIPHost { get; private set; }
        internal Func<UdpDataHandlingAdapter> UdpAdapter { get; private set; }

        public TouchSocketConfig SetBindIPHost(IPHost host)
        {
            BindIPHost = host;
            return this;
        }

        public TouchSocketConfig SetUdpDataHandlingAdapter(Func<UdpDataHandlingAdapter> adapter)
        {
            UdpAdapter = adapter;
            return this;
        }

        internal Func<SingleStreamDataHandlingAdapter> TcpAdapter { get; private set; }
        internal int BufferLength { get; private set; } = 65536;

        public TouchSocketConfig SetDataHandlingAdapter(Func<SingleStreamDataHandlingAdapter> adapter)
        {
            TcpAdapter = adapter;
            return this;
        }

        public TouchSocketConfig SetBufferLength(int length)
        {
            BufferLength = length;
            return this;
        }

        public TouchSocketConfig ConfigurePlugins(Action<PluginManager> action)
        {
            PluginActions.Add(action);
            return this;
        }

        internal PluginManager BuildPlugins()
        {
            var manager = new PluginManager();
            foreach (var action in PluginActions) action(manager);
            return manager;
        }
    }

    /// <summary>Holds the plugins a client was configured with.</summary>
    public class PluginManager
    {
        readonly List<object> plugins = new List<object>();

        internal void Add(object plugin) => plugins.Add(plugin);

        internal T Get<T>() where T : class
        {
            foreach (var p in plugins) if (p is T t) return t;
            return null;
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes, swallowing any exception.</summary>
        public static void SafeDispose(this IDisposable disposable)
        {
            try { disposable?.Dispose(); }
            catch (Exception) { }
        }
    }

    public static class EasyTask
    {
        public static Task CompletedTask => Task.CompletedTask;
    }

    /// <summary>A block of received bytes.</summary>
    public class ByteBlock
    {
        readonly byte[] buffer;
        readonly int length;

        public ByteBlock(byte[] buffer, int length)
        {
            this.buffer = buffer;
            this.length = length;
        }

        public Span<byte> Span => new Span<byte>(buffer, 0, length);

        public int Total => length;
    }

    /// <summary>Packing behaviour named by the source-generator attribute classes (no member is used).</summary>
    public enum PackageBehavior
    {
    }
}
