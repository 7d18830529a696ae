/*
 * A row stored by PoseRcorder: Id is the millisecond timestamp used for ordering and replay
 * timing, and Pose is the captured Human.
 */
using Zalvevan.AiSports.Inferences.Things;

namespace Zalvevan.AiSports.Postures;

public class PoseRecord
{
    public long Id { get; set; }
    public Human Pose { get; set; }
}
