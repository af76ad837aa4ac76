// Stand-in for the Wi-Fi power service, a Windows service that sets the Wi-Fi adapter's power mode
// and is not in this repo. It hosts the two operations that FlipController's WifiPowerServerClient
// calls, under the same SOAP actions, over basicHttpBinding. The adapter is a device: the stand-in
// keeps the power mode it was last asked for, prints each call and answers true.
using System;
using System.ServiceModel;
using System.Threading;

namespace WifiPowerServer
{
    [ServiceContract(Namespace = "http://tempuri.org/")]
    public interface IWifiPowerServer
    {
        [OperationContract]
        bool Initial();

        [OperationContract]
        bool SetPower(bool setLow);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class WifiPowerService : IWifiPowerServer
    {
        public bool IsLow { get; private set; }

        public bool Initial()
        {
            Console.WriteLine("Initial");
            return true;
        }

        public bool SetPower(bool setLow)
        {
            IsLow = setLow;
            Console.WriteLine(setLow ? "Wi-Fi power low" : "Wi-Fi power normal");
            return true;
        }

        /// <summary>
        /// Opens a host for this service at address, the one FlipController's App.config names.
        /// </summary>
        public ServiceHost Open(string address)
        {
            ServiceHost host = new ServiceHost(this, new Uri(address));
            host.AddServiceEndpoint(typeof(IWifiPowerServer), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }
    }

    static class Program
    {
        /// <summary>
        /// Serves at the address that FlipController's App.config names, until the process is
        /// stopped.
        /// </summary>
        static void Main()
        {
            string address = "http://localhost:8733/WifiPowerServer/";
            new WifiPowerService().Open(address);
            Console.WriteLine("Wi-Fi power service at " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
