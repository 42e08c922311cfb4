/*
 * Exposes to COM a start/stop pair for a WCF host of RvnWcfService. Start opens the host, then
 * keeps the two framework objects passed in.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using RVNTLOLECompatibleLib;
using RVNTLLib;
using RvnESServerFrwkLib;

namespace RvnService
{
    [ComVisible(true)]
    [Guid("CDFAE726-988B-4ad5-9BD7-DB6B7B33715C")]
    public class RvnServiceHost : IRvnServiceHost
    {
        private MyServiceHost _serviceHost;
        /// <summary>
        /// These static fields are shared by every instance, and each Start overwrites them.
        /// </summary>
        public static RvnESMediaTranslationManager _translationManager;
        public static RvnESRequestMachine _requestMachine;

        public void Start(object translationManagerPtr, object requestMachinePtr)
        {
            try
            {
                _serviceHost = new MyServiceHost(typeof(RvnWcfService));
                _serviceHost.Open();
            }
            catch (Exception)
            {
                // The host is aborted and the open failure goes on to the server that starts it.
                if (_serviceHost != null)
                    _serviceHost.Abort();
                throw;
            }

            // This runs only after a successful Open. If Open throws, the fields keep their
            // earlier values.
            _translationManager = (RvnESMediaTranslationManager)translationManagerPtr;

            _requestMachine = (RvnESRequestMachine)requestMachinePtr;
        }

        public void Stop()
        {
            // Stop does nothing if Start was never called.
            if (_serviceHost != null)
                _serviceHost.Close();
        }
    }
}
