namespace DDTool.Application.MachineConditionData
{
    public partial interface IMachineConditionDataService
    {
        /// <summary>
        /// False while the project is being opened or saved.
        /// </summary>
        bool CanOperate { get; }

        /// <summary>
        /// Puts a trigger log capture of the pair's K7DD on the device: TriggerFeatures get the
        /// values of the features of its wiring method, OuterTriggerSignal the system trigger
        /// input. The i-th list holds the raw values of the i-th channel of
        /// K7ddFeaturesIndex.GetTriggerFeaturesChannelIndexes (the trigger input last).
        /// </summary>
        void RegisterTriggerFeatures(Guid machineAndDeviceId, List<List<short>> triggerFeaturesDataSet);

        /// <summary>
        /// The same from a data file; a feature the file lacks gets no values, and as a data file
        /// holds no trigger input, the signal is 0 throughout. A file that is not a data file gives
        /// every feature no values.
        /// </summary>
        void RegisterTriggerFeaturesFromFile(Guid machineAndDeviceId, string filePath);
    }
}
