// Stand-in for LostPolygon's System.Net sockets library (the Unity plug-in that replaced System.Net.Sockets on mobile):
// only what MatchServer uses, each member handing the work on to System.Net.Sockets (a real TCP connection).
// Inside these namespaces "System" means LostPolygon.System, so the real types go through the aliases below.
using RealNet = global::System.Net;
using RealSockets = global::System.Net.Sockets;
using AsyncCallback = global::System.AsyncCallback;
using IAsyncResult = global::System.IAsyncResult;

namespace LostPolygon.System.Net
{
    public abstract class EndPoint
    {
        internal abstract RealNet.EndPoint Real { get; }
    }

    public class IPAddress
    {
        internal readonly RealNet.IPAddress Real;
        IPAddress(RealNet.IPAddress real) { Real = real; }
        public static IPAddress Parse(string ipString) { return new IPAddress(RealNet.IPAddress.Parse(ipString)); }
        public override string ToString() { return Real.ToString(); }
    }

    public class IPEndPoint : EndPoint
    {
        readonly RealNet.IPEndPoint real;
        public IPEndPoint(IPAddress address, int port) { real = new RealNet.IPEndPoint(address.Real, port); }
        internal override RealNet.EndPoint Real { get { return real; } }
        public override string ToString() { return real.ToString(); }
    }
}

namespace LostPolygon.System.Net.Sockets
{
    public enum AddressFamily { InterNetwork = (int)RealSockets.AddressFamily.InterNetwork }
    public enum SocketType { Stream = (int)RealSockets.SocketType.Stream }
    public enum ProtocolType { Tcp = (int)RealSockets.ProtocolType.Tcp }
    public enum SocketFlags { None = (int)RealSockets.SocketFlags.None }

    public class SocketException : global::System.Exception
    {
        internal SocketException(RealSockets.SocketException inner) : base(inner.Message, inner) { ErrorCode = inner.ErrorCode; }
        public int ErrorCode { get; private set; }
    }

    public class Socket
    {
        readonly RealSockets.Socket real;

        public Socket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
        {
            real = new RealSockets.Socket((RealSockets.AddressFamily)addressFamily, (RealSockets.SocketType)socketType,
                (RealSockets.ProtocolType)protocolType);
            real.NoDelay = true;
        }

        // The callback and state go through unchanged, so ar.AsyncState is what the caller passed.
        public IAsyncResult BeginConnect(EndPoint remoteEP, AsyncCallback callback, object state)
        {
            return Wrap(() => real.BeginConnect(remoteEP.Real, callback, state));
        }

        public void EndConnect(IAsyncResult asyncResult) { Wrap(() => { real.EndConnect(asyncResult); return 0; }); }

        public IAsyncResult BeginReceive(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state)
        {
            return Wrap(() => real.BeginReceive(buffer, offset, size, (RealSockets.SocketFlags)socketFlags, callback, state));
        }

        public int EndReceive(IAsyncResult asyncResult) { return Wrap(() => real.EndReceive(asyncResult)); }

        public int Send(byte[] buffer) { return Wrap(() => real.Send(buffer)); }

        public void Close() { real.Close(); }

        // The real socket errors come out as this library's SocketException, which is what the callers catch.
        static T Wrap<T>(global::System.Func<T> action)
        {
            try { return action(); }
            catch (RealSockets.SocketException e) { throw new SocketException(e); }
        }
    }
}

namespace LostPolygon.System.Net.Utility
{
    // Placeholder so that `using LostPolygon.System.Net.Utility;` compiles; the game uses nothing from it.
    public static class UtilityPlaceholder { }
}
