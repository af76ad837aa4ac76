namespace FlipController.WifiPowerServer {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WifiPowerServer.IWifiPowerServer")]
    public interface IWifiPowerServer {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWifiPowerServer/Initial", ReplyAction="http://tempuri.org/IWifiPowerServer/InitialResponse")]
        bool Initial();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWifiPowerServer/Initial", ReplyAction="http://tempuri.org/IWifiPowerServer/InitialResponse")]
        System.Threading.Tasks.Task<bool> InitialAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWifiPowerServer/SetPower", ReplyAction="http://tempuri.org/IWifiPowerServer/SetPowerResponse")]
        bool SetPower(bool setLow);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWifiPowerServer/SetPower", ReplyAction="http://tempuri.org/IWifiPowerServer/SetPowerResponse")]
        System.Threading.Tasks.Task<bool> SetPowerAsync(bool setLow);
    }
}
