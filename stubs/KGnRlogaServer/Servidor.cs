// Stand-in: a plain application server that hosts ServicioKGnRloga, since the real one can't be had.
using System;
using System.ServiceModel;
using KGnRlogaBD.ServiceReference;

namespace KGnRlogaServer
{
    public static class Servidor
    {
        /// <summary>
        /// Abre el servicio en la dirección net.tcp dada, una instancia por sesión.
        /// </summary>
        public static ServiceHost Abrir(string direccion)
        {
            ServiceHost host = new ServiceHost(typeof(ServicioKGnRloga));
            host.AddServiceEndpoint(typeof(IKGnRlogaWCF), new NetTcpBinding(SecurityMode.None), direccion);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0]);
            Console.WriteLine("Escuchando en " + args[0] + "; Enter para terminar.");
            Console.ReadLine();
            host.Close();
        }
    }
}
