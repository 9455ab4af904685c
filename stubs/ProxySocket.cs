// Stands in for the Mentalis.org ProxySocket library (Org.Mentalis.Network.ProxySocket), which no
// package registry serves. The program uses only the 3-argument constructor and what Socket has,
// so this is a plain Socket with no proxy support.
using System.Net.Sockets;

namespace Org.Mentalis.Network.ProxySocket
{
    public class ProxySocket : Socket
    {
        public ProxySocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
            : base(addressFamily, socketType, protocolType)
        {
        }
    }
}
