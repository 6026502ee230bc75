namespace DDTool.Domain.Measurement
{
    /// <summary>
    /// How the voltage and current inputs of a K7DD are wired. With Delta no voltage is measured.
    /// </summary>
    public enum WiringMethods
    {
        SinglePhaseTwoWire,
        SinglePhaseThreeWire,
        ThreePhaseThreeWire,
        ThreePhaseFourWire,
        Delta,
    }
}
