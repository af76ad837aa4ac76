namespace FlipController.WifiPowerServer {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class WifiPowerServerClient : System.ServiceModel.ClientBase<FlipController.WifiPowerServer.IWifiPowerServer>, FlipController.WifiPowerServer.IWifiPowerServer {
        
        public WifiPowerServerClient() {
        }
        
        public WifiPowerServerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WifiPowerServerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WifiPowerServerClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WifiPowerServerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool Initial() {
            return base.Channel.Initial();
        }
        
        public System.Threading.Tasks.Task<bool> InitialAsync() {
            return base.Channel.InitialAsync();
        }
        
        public bool SetPower(bool setLow) {
            return base.Channel.SetPower(setLow);
        }
        
        public System.Threading.Tasks.Task<bool> SetPowerAsync(bool setLow) {
            return base.Channel.SetPowerAsync(setLow);
        }
    }
}
