// Does the menu application's part, the COM client that can't be had here:
//   mono Example.exe SERVER SERVICE USER PASSWORD
using System;
using EvdeVel;

class Program
{
    static void Main(string[] args)
    {
        IMenuAppServer menu = new MenuAppServer();
        menu.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int result = menu.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        object[] items = dataOut as object[];
        Console.WriteLine("ProgramLogin: {0}, data: {1}, error: {2}", result, items == null ? dataOut : string.Join(", ", items), error);
        Console.WriteLine("BuscarFechaServidor: {0}", menu.BuscarFechaServidor());
        ((IDisposable)menu).Dispose();
    }
}
