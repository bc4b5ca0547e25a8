namespace Basics.Customer.Business.PasswordSvcProxy {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PasswordServicesClient : System.ServiceModel.ClientBase<IPasswordServices>, IPasswordServices {
        
        public PasswordServicesClient() {
        }
        
        public PasswordServicesClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PasswordServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PasswordServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PasswordServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool SendPassword(string email, System.Collections.Generic.Dictionary<string, string> translations, string brandEmail, string brandCode, string brandName) {
            return base.Channel.SendPassword(email, translations, brandEmail, brandCode, brandName);
        }
    }
}
