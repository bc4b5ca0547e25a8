/*
 * Uploads locally stored trace records to a remote trace service and, when that works, hands them
 * back for a local update and tells listeners. SendTraceToServer is the entry point. It loads the
 * traces through the RefDataServices it is given and passes them to UpdateTracesOnServer. Only on
 * a true result does it call UpdateTraces and then UpdateTraceStatusChange. UpdateTracesOnServer
 * turns each failure into false plus an error code in its ref argument, and SendTraceToServer logs
 * and swallows anything else. Callers therefore learn of success only through the
 * DownloadStatusChanged event.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using Arcade.Tools;
using Basics.Entities;
using log4net;
using Arcade.Net;

namespace Basics.Customer.Business
{
    public class TraceServices : BaseServices
    {
        /// <summary>
        /// Codes written to the ref argument of UpdateTracesOnServer: ERR_EXCEPTION for an
        /// ApplicationException, ERR_CONNEXION_WS_TRACE for any other exception.
        /// </summary>
        const string ERR_CONNEXION_WS_TRACE = "ERR_CONNEXION_WS_TRACE";
        const string ERR_EXCEPTION = "ERR_EXCEPTION";


        /// <summary>
        /// Message raised with 100 percent after a successful upload, so DownloadStatusChanged
        /// handlers can compare the event message against this constant.
        /// </summary>
        public const string NOTIF_TRACEUPDATED = "NOTIF_TRACEUPDATED";
        private readonly NetworkListener _networkListener;
        public string DownloadedFilePath { get; set; }
        private readonly ILog _log = LogManager.GetLogger("VersionningServices"); 
        /// <summary>
        /// Service for traces
        /// </summary>
        /// <param name="brand">Gallavia brand</param>
        /// <param name="brandInfo">Specific brand informations</param>
        /// <param name="refDataContext">Reference data</param>
        /// <param name="networkListener">Network listener</param>
        public TraceServices(Brand brand, BrandInfo brandInfo, RefDataContext refDataContext, NetworkListener networkListener)
            : base(brand, brandInfo, refDataContext)
        {
            _networkListener = networkListener;
        }

        /// <summary>
        /// Send Traces To Server
        /// </summary>
        /// <param name="refDataService"></param>
        public void SendTraceToServer(RefDataServices refDataService)
        {
            // Any exception from loading, uploading or the local update ends here: it is logged
            // and not rethrown, so this method never reports failure to its caller.
            try
            {
                _log.Debug("Start : SendTraceToServer");
                List<StandAloneTrace> lstTraces = refDataService.LoadTraceData();
                string responseCode = string.Empty;
                // The local update and the event follow only a service call that returned without
                // throwing; on false, both are skipped.
                if (UpdateTracesOnServer(lstTraces, ref responseCode))
                {
                    refDataService.UpdateTraces(null, null, lstTraces);
                    // Raised after UpdateTraces, so listeners see the notice only once the local
                    // update has returned.
                    UpdateTraceStatusChange();
                }
                _log.Debug("End   : SendTraceToServer");
            }
            catch (System.Exception ex)
            {
                _log.Error("ERROR - SendTraceToServer  ", ex);
            }
        }

        /// <summary>
        /// Update Traces On Server
        /// </summary>
        /// <param name="lstTraces">List of traces</param>
        /// <param name="responseCode">Response domain code</param>
        /// <returns>True if save successful</returns>

        public bool UpdateTracesOnServer(List<StandAloneTrace> lstTraces, ref string responseCode)
        {
            // Contacting server to update POWERLINK tracing
            try
            {
                using (var ws = new TraceSvcProxy.TraceServicesClient())
                {
                    TraceSvcProxy.TraceDataContract traceWrite = null;
                    // The whole list goes out in one call, and success means only that the call
                    // did not throw. A null list fails in ToArray with a NullReferenceException,
                    // which the general catch turns into ERR_CONNEXION_WS_TRACE.
                    traceWrite = ws.TraceData(lstTraces.ToArray());
                }
                return true;
            }
            catch (ApplicationException)
            {
                // An ApplicationException is reported through the code only, with no log entry,
                // unlike the general case below.
                responseCode = ERR_EXCEPTION;
                return false;
            }
            catch (Exception ex)
            {
                _log.Error("Saving jobs to server failed", ex);
                responseCode = ERR_CONNEXION_WS_TRACE;
                return false;
            }
        }

        #region status class

        public event EventHandler<StatusEventArgs> DownloadStatusChanged;

        private void httpHelper_DownloadStatusChanged(object sender, StatusEventArgs e)
        {
            OnStatusChange(e.Message, e.PercentCompleted);
        }

        /// <summary>
        /// Pour les mise à jour de traces via le WS
        /// </summary>
        public void UpdateTraceStatusChange()
        {
            OnStatusChange(NOTIF_TRACEUPDATED, 100);
        }

        private void OnStatusChange(string message, double percentComplete)
        {
            // With no subscriber nothing is raised, so calling UpdateTraceStatusChange then has no
            // effect.
            if (DownloadStatusChanged != null)
            {
                DownloadStatusChanged(this, new StatusEventArgs(message, percentComplete));
            }
        }
        #endregion

    }
}
