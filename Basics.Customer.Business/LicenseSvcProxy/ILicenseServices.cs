#pragma warning disable 1591

namespace Basics.Customer.Business.LicenseSvcProxy {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LicenseSvcProxy.ILicenseServices")]
    public interface ILicenseServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseServices/RequestLicense", ReplyAction="http://tempuri.org/ILicenseServices/RequestLicenseResponse")]
        LicenseDataContract RequestLicense(LicenseDataContract request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseServices/CheckLicense", ReplyAction="http://tempuri.org/ILicenseServices/CheckLicenseResponse")]
        LicenseDataContract CheckLicense(System.Guid licenseId, Basics.Entities.RequestSource requestSource);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseServices/RepresentativesContacts", ReplyAction="http://tempuri.org/ILicenseServices/RepresentativesContactsResponse")]
        LicenseDataContract RepresentativesContacts(string brandReference, int userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILicenseServices/SendLicenseFile", ReplyAction="http://tempuri.org/ILicenseServices/SendLicenseFileResponse")]
        bool SendLicenseFile(System.Guid licenseId);
    }
}

#pragma warning restore 1591
