using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using FlipController.WifiPowerServer;
using Xunit;

namespace FlipController.Tests
{
    public class WifiPowerServerClientTests
    {
        /// <summary>
        /// The client that SetWifiPower makes, on the binding and address of src/App.config, which the build copies to FlipController.exe.config; under
        /// Mono the default constructor cannot resolve the endpoint while the WPF types are present,
        /// so the binding and address are handed in.
        /// </summary>
        [Fact]
        public void SetPowerSwitchesTheServiceBetweenLowAndNormal()
        {
            XElement endpoint = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlipController.exe.config")).Descendants("endpoint").Single(e => (string)e.Attribute("contract") == "WifiPowerServer.IWifiPowerServer");
            Assert.Equal("basicHttpBinding", (string)endpoint.Attribute("binding"));
            string address = (string)endpoint.Attribute("address");

            global::WifiPowerServer.WifiPowerService service = new global::WifiPowerServer.WifiPowerService();
            using (ServiceHost host = service.Open(address))
            {
                WifiPowerServerClient client = new WifiPowerServerClient(new BasicHttpBinding(), new EndpointAddress(address));

                Assert.True(client.Initial());
                Assert.True(client.SetPower(true));
                Assert.True(service.IsLow);
                Assert.True(client.SetPower(false));
                Assert.False(service.IsLow);

                client.Close();
            }
        }
    }
}
