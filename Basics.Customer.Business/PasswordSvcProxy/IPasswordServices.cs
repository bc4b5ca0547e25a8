#pragma warning disable 1591

namespace Basics.Customer.Business.PasswordSvcProxy {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PasswordSvcProxy.IPasswordServices")]
    public interface IPasswordServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPasswordServices/SendPassword", ReplyAction="http://tempuri.org/IPasswordServices/SendPasswordResponse")]
        bool SendPassword(string email, System.Collections.Generic.Dictionary<string, string> translations, string brandEmail, string brandCode, string brandName);
    }
}

#pragma warning restore 1591
