// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Drawing;

namespace ScottPlot.Plottable;

/// <summary>A horizontal line at a Y position, across the plot.</summary>
public class HLine : IPlottable
{
    internal HLine(double y, Color color, float lineWidth, LineStyle lineStyle)
    {
        Y = y;
        Color = color;
        LineWidth = lineWidth;
        LineStyle = lineStyle;
    }

    public double Y { get; set; }
    public Color Color { get; }
    public float LineWidth { get; }
    public LineStyle LineStyle { get; }
    public bool IsVisible { get; set; } = true;
    /// <summary>Whether the position is labelled on the axis.</summary>
    public bool PositionLabel { get; set; }
    /// <summary>Whether the mouse may drag the line. The stand-in has no dragging, so this has no effect.</summary>
    public bool DragEnabled { get; set; }

#pragma warning disable CS0067 // Raised by mouse dragging, which the stand-in does not do.
    /// <summary>Raised, with the line as sender, while the mouse drags the line.</summary>
    public event EventHandler? Dragged;
#pragma warning restore CS0067

    public AxisLimits GetAxisLimits() => new(double.NaN, double.NaN, Y, Y);
}
