using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the client channel to the application server. The contract demands a session,
    /// which net.tcp gives, so the binding is net.tcp with no security and its defaults.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <param name="host">The server's host name.</param>
        /// <param name="port">The server's TCP port.</param>
        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; }
    }
}
