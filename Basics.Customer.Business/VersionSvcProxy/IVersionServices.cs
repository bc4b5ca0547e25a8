#pragma warning disable 1591

namespace Basics.Customer.Business.VersionSvcProxy {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="VersionSvcProxy.IVersionServices")]
    public interface IVersionServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionServices/GetCeDBGenerationDateNew", ReplyAction="http://tempuri.org/IVersionServices/GetCeDBGenerationDateNewResponse")]
        System.DateTime GetCeDBGenerationDateNew(string brandCode, Basics.Entities.BrandInfo brand);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionServices/GetApplicationVersionNew", ReplyAction="http://tempuri.org/IVersionServices/GetApplicationVersionNewResponse")]
        System.Version GetApplicationVersionNew(string brandCode, Basics.Entities.BrandInfo brand);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionServices/GetCeDBGenerationDate", ReplyAction="http://tempuri.org/IVersionServices/GetCeDBGenerationDateResponse")]
        System.DateTime GetCeDBGenerationDate(string brandCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVersionServices/GetApplicationVersion", ReplyAction="http://tempuri.org/IVersionServices/GetApplicationVersionResponse")]
        System.Version GetApplicationVersion(string brandCode);
    }
}

#pragma warning restore 1591
