/*
 * Declares the contract implemented by ConfiguratorClientWrapp64: set ID filters, scan, query
 * scanning state, clear configurations, close, and receive found targets through ScanRequestEvent.
 */
namespace ConfigClient
{
    using System.Collections.Generic;

    public delegate void ScanRequestEventHandler(TargetConfiguration target);

    public interface IConfiguratorClient
    {
        event ScanRequestEventHandler ScanRequestEvent;

        int SetMessageFilters(IList<string> IDs);

        bool ISScanning();

        void RemoveAllConfigurations();

        int SendScanRequest();

        int Close();
    }
}
