// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
namespace ScottPlot;

public enum LineStyle
{
    None,
    Solid,
}
