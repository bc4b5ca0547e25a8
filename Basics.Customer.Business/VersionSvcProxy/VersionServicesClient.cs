namespace Basics.Customer.Business.VersionSvcProxy {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class VersionServicesClient : System.ServiceModel.ClientBase<IVersionServices>, IVersionServices {

        public VersionServicesClient() {
        }

        public VersionServicesClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public VersionServicesClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public VersionServicesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public VersionServicesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public System.DateTime GetCeDBGenerationDateNew(string brandCode, Basics.Entities.BrandInfo brand) {
            return base.Channel.GetCeDBGenerationDateNew(brandCode, brand);
        }

        public System.Version GetApplicationVersionNew(string brandCode, Basics.Entities.BrandInfo brand) {
            return base.Channel.GetApplicationVersionNew(brandCode, brand);
        }

        public System.DateTime GetCeDBGenerationDate(string brandCode) {
            return base.Channel.GetCeDBGenerationDate(brandCode);
        }

        public System.Version GetApplicationVersion(string brandCode) {
            return base.Channel.GetApplicationVersion(brandCode);
        }
    }
}
