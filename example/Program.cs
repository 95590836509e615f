/*
 * Connects KGnRloga to the application server named by host:port and service, logs in with user
 * and key, and prints the server date. Each remaining argument then runs as SQL, printing its
 * result code, output values and error.
 */
using System;
using KGnRlogaBD;

// Uso: mono Example.exe host:puerto servicio usuario clave [sql ...]
class Program
{
    static void Main(string[] args)
    {
        KGnRloga gateway = new KGnRloga();
        gateway.Set_Appserver(args[0], args[1]);
        object salida;
        string error;
        int login = gateway.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + error);
        Console.WriteLine("BuscarFechaServidor: " + gateway.BuscarFechaServidor());
        for (int i = 4; i < args.Length; i++)
        {
            int resultado = gateway.EjecutarSQL(new object[] { args[i] }, out salida, out error);
            Console.WriteLine("EjecutarSQL: " + resultado + " [" + string.Join(", ", (object[])salida) + "] " + error);
        }
        gateway.Dispose();
    }
}
