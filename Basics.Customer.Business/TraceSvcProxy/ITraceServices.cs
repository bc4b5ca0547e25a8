#pragma warning disable 1591

namespace Basics.Customer.Business.TraceSvcProxy {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TraceSvcProxy.ITraceServices")]
    public interface ITraceServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITraceServices/TraceData", ReplyAction="http://tempuri.org/ITraceServices/TraceDataResponse")]
        TraceDataContract TraceData(Basics.Entities.StandAloneTrace[] lstTraces);
    }
}

#pragma warning restore 1591
