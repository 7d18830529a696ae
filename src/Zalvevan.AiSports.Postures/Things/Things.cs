/*
 * Defines the tick mode (by count or by time) and the camera views, each view tagged with a
 * lowercase Description string.
 */
using System.ComponentModel;

namespace Zalvevan.AiSports.Postures.Things;



public enum TickMode
{
    Count = 10,
    Time = 20
}

public enum CameraViews
{
    [Description("front_back")] FrontBack,
    [Description("front")] Front,
    [Description("back")] Back,
    [Description("side")] Side,
    [Description("left")] Left,
    [Description("right")] Right
}
