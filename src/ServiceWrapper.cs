using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Busca el endpoint del servicio, elige el binding y crea el canal de tipo T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal creado hacia el servicio.
        /// </summary>
        public T Channel { get; private set; }

        /// <param name="valueA">Host y puerto del servidor de aplicaciones (host:puerto).</param>
        /// <param name="valueB">Nombre del servicio.</param>
        public ServiceWrapper(string valueA, string valueB)
        {
            // El contrato exige sesión, y net.tcp la lleva.
            EndpointAddress endpoint = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            Channel = new ChannelFactory<T>(binding, endpoint).CreateChannel();
        }
    }
}
