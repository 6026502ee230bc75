/*
 * Fills a pair's K7DD trigger-log data, either from a raw device capture or from a data file. The
 * pair must exist, or GetPair throws, and its device must be a K7dd, or the cast throws. Features
 * follow the device's wiring method, in order.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Application.MachineConditionData
{
    public partial class MachineConditionDataService
    {
        public bool CanOperate => projectService.CanOperate;

        public void RegisterTriggerFeatures(Guid machineAndDeviceId, List<List<short>> triggerFeaturesDataSet)
        {
            var k7dd = (K7dd)GetPair(machineAndDeviceId).MonitoringDevice;
            var features = K7ddFeaturesSource.GetFeatures(k7dd.WiringMethod);
            // Zip stops at the shorter sequence, so the extra list after the features is left out
            // here.
            k7dd.TriggerFeatures = features
                .Zip(triggerFeaturesDataSet, (f, raw) => new LoggingParameter(f) { Values = raw.Select(f.ToValue).ToList() })
                .ToList();
            // Any nonzero raw value becomes 1; for example, [0, 5, -3] gives [0, 1, 1]. A capture
            // with no list after the features gives an empty signal.
            k7dd.OuterTriggerSignal = triggerFeaturesDataSet.ElementAtOrDefault(features.Count)?.Select(v => v == 0 ? 0 : 1).ToList() ?? [];
        }

        public void RegisterTriggerFeaturesFromFile(Guid machineAndDeviceId, string filePath)
        {
            var k7dd = (K7dd)GetPair(machineAndDeviceId).MonitoringDevice;
            var items = new List<FeaturesData>();
            try
            {
                // Only InvalidDataException is absorbed here; any other read error propagates.
                items = dataFileService.ReadMachineConditionDataFile(filePath).Items;
            }
            catch (InvalidDataException)
            {
                // Not a data file: nothing is registered from it, and the page sees features
                // without values.
            }
            // Features are matched by Symbol; a feature the file lacks gets null Values.
            k7dd.TriggerFeatures = K7ddFeaturesSource.GetFeatures(k7dd.WiringMethod)
                .Select(f => new LoggingParameter(f) { Values = items.FirstOrDefault(i => i.Features.Symbol == f.Symbol)?.Values })
                .ToList();
            // The zero signal is as long as the longest feature, so lists of 100 and 120 values
            // give 120 zeros.
            var count = items.Count == 0 ? 0 : items.Max(i => i.Values.Count);
            k7dd.OuterTriggerSignal = Enumerable.Repeat(0, count).ToList();
        }
    }
}
