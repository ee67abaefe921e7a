// Stand-in for the central device (see README, stubs/Central): the console program.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using QuaraTro.SystemDefs.TELVENIA;

namespace Stubs.Central
{
    public static class Program
    {
        /// <summary>
        /// Central.exe PORT STATEFILE [MAC] [--unit=SERIAL:TYPE ...]: listens on 127.0.0.1:PORT,
        /// keeps its state in STATEFILE; with a MAC address (six hex bytes, e.g. 00-20-4A-12-34-56)
        /// the link is the AES TCP of an XPort module with that address. Each unit (physical id and
        /// type name, e.g. 12345678:SRD_O) is put in reach and asks to be registered.
        /// </summary>
        public static int Main(string[] args)
        {
            var units = args.Where(a => a.StartsWith("--unit=")).Select(a => a.Substring(7).Split(':')).ToList();
            args = args.Where(a => !a.StartsWith("--unit=")).ToArray();
            if (args.Length < 2 || args.Length > 3)
            {
                Console.Error.WriteLine("usage: Central.exe PORT STATEFILE [MAC] [--unit=SERIAL:TYPE ...]");
                return 2;
            }
            byte[] mac = args.Length == 3
                ? args[2].Split(':', '-').Select(b => byte.Parse(b, NumberStyles.HexNumber)).ToArray()
                : null;
            var central = new Central(args[1], mac) { Log = Console.Out };
            foreach (var unit in units)
                central.PutInReach(uint.Parse(unit[0]), (TypeCodes.Components)Enum.Parse(typeof(TypeCodes.Components), unit[1]));
            int port = central.Start(int.Parse(args[0]));
            Console.WriteLine("Central stand-in on 127.0.0.1:{0}{1}, state in {2}", port,
                mac == null ? "" : " (AES, MAC " + BitConverter.ToString(mac) + ")", args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
