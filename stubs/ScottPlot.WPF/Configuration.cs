// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
namespace ScottPlot;

/// <summary>
/// The settings of a <see cref="WpfPlot"/>. The mouse settings are kept but have no effect, since
/// the stand-in has no mouse pan or zoom; <see cref="AxesChangedEventEnabled"/> is honoured.
/// </summary>
public class Configuration
{
    internal Configuration() { }

    public bool DoubleClickBenchmark { get; set; } = true;
    public bool MiddleClickDragZoom { get; set; } = true;
    public bool ScrollWheelZoom { get; set; } = true;
    public bool Pan { get; set; } = true;
    public bool RightClickDragZoom { get; set; } = true;

    /// <summary>False keeps <see cref="WpfPlot.AxesChanged"/> from being raised.</summary>
    public bool AxesChangedEventEnabled { get; set; } = true;

    /// <summary>Plot pixels per device-independent unit; the stand-in draws nothing, so always 1.</summary>
    public float DpiStretchRatio { get; } = 1;
}
