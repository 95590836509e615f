// Stand-in: a plain application server that hosts ServicioKGnRloga, since the real one can't be had.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using KGnRlogaBD.ServiceReference;

namespace KGnRlogaServer
{
    public static class Servidor
    {
        /// <summary>
        /// Abre el servicio en la dirección net.tcp dada, una instancia por sesión, con los
        /// comportamientos de endpoint dados.
        /// </summary>
        public static ServiceHost Abrir(string direccion, params IEndpointBehavior[] comportamientos)
        {
            ServiceHost host = new ServiceHost(typeof(ServicioKGnRloga));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKGnRlogaWCF), new NetTcpBinding(SecurityMode.None), direccion);
            foreach (IEndpointBehavior c in comportamientos) endpoint.EndpointBehaviors.Add(c);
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
