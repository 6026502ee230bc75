// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ScottPlot;

/// <summary>
/// The WPF control that holds a <see cref="ScottPlot.Plot"/>. It draws nothing: its transparent
/// background only lets it receive the mouse. It keeps the last mouse position for
/// <see cref="GetMouseCoordinates"/>, raises <see cref="RightClicked"/> on a right click, and
/// raises <see cref="AxesChanged"/> when a render finds the axis limits changed since the last one.
/// There is no mouse pan, zoom or line dragging.
/// </summary>
public class WpfPlot : UserControl
{
    private System.Windows.Point mousePosition;
    private bool rightButtonPressed;
    private (double, double, double, double)? renderedLimits;

    public WpfPlot()
    {
        Background = Brushes.Transparent;
        Plot = new Plot(this);
        RightClicked += DefaultRightClickEvent;
    }

    public Plot Plot { get; }
    public Configuration Configuration { get; } = new();

    /// <summary>Raised on a right click. <see cref="DefaultRightClickEvent"/> is subscribed at first.</summary>
    public event EventHandler? RightClicked;

    /// <summary>
    /// Raised by <see cref="Render"/> and <see cref="Refresh"/> when the limits of the primary axes
    /// differ from those of the previous render, unless
    /// <see cref="ScottPlot.Configuration.AxesChangedEventEnabled"/> is false.
    /// </summary>
    public event EventHandler? AxesChanged;

    /// <summary>The default right-click handler. Without drawing there is no menu to show.</summary>
    public void DefaultRightClickEvent(object? sender, EventArgs e) { }

    public void Refresh(bool lowQuality = false) => Render(lowQuality);

    /// <summary>Fits any axis still without limits and raises <see cref="AxesChanged"/> if the limits changed.</summary>
    public void Render(bool lowQuality = false)
    {
        AxisLimits limits = Plot.GetAxisLimits();
        var current = (limits.XMin, limits.XMax, limits.YMin, limits.YMax);
        if (renderedLimits == current) return;
        renderedLimits = current;
        if (Configuration.AxesChangedEventEnabled) AxesChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The last mouse position over the control, in the coordinates of the primary axes.</summary>
    public (double x, double y) GetMouseCoordinates() => Plot.GetCoordinate(mousePosition.X, mousePosition.Y);

    protected override void OnMouseMove(MouseEventArgs e)
    {
        mousePosition = e.GetPosition(this);
        base.OnMouseMove(e);
    }

    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseRightButtonDown(e);
        rightButtonPressed = !e.Handled;
    }

    protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
    {
        base.OnMouseRightButtonUp(e);
        if (rightButtonPressed) RightClicked?.Invoke(this, EventArgs.Empty);
        rightButtonPressed = false;
    }
}
