// Stand-in for the company's trace server (WCF TraceServices): keeps the traces it receives, one line each in
// traces.txt of the data folder, and acknowledges them.
using System;
using System.Linq;
using Basics.Customer.Business.TraceSvcProxy;
using Basics.Entities;

namespace BasicsServer
{
    public class TraceServices : ITraceServices
    {
        public TraceDataContract TraceData(StandAloneTrace[] lstTraces)
        {
            var traces = lstTraces ?? new StandAloneTrace[0];
            foreach (var trace in traces)
            {
                Program.AppendData("traces.txt", string.Join(";", trace.UserTraceId, trace.TraceDate.ToString("o"),
                    trace.Brandreference, trace.TraceType, trace.UserID, trace.UserName, trace.PCName, trace.BaSiCsVersion));
            }

            var first = traces.FirstOrDefault() ?? new StandAloneTrace();
            return new TraceDataContract
            {
                BrandReference = first.Brandreference,
                UserId = first.UserID,
                UserName = first.UserName,
                PCName = first.PCName,
                DomainName = first.DomainName,
                TraceType = first.TraceType,
                TraceDataType = "Acknowledgement",
                TraceData = traces.Length + " trace(s) received"
            };
        }
    }
}
