using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to net.tcp://{direccion}/{ruta}: direccion is the app
    /// server's host:port, ruta the service's path there.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String direccion, String ruta)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + direccion + "/" + ruta));
            Channel = factory.CreateChannel();
        }
    }
}
