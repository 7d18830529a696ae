/*
 * Declares a keypoint tracker that takes one Human per Tracking call, exposes its recorded Points,
 * and reports values through a settable callback.
 */
using Zalvevan.AiSports.Inferences.Things;

namespace Zalvevan.AiSports.Postures.Abstractions;

/// <summary>
/// The previous value is nullable, so a first report may carry no previous value.
/// </summary>
public delegate void PointTracked(float? prev, float current);

/// <summary>
///     关键点追踪器
/// </summary>
public interface IPointTracker
{
    List<float> Points { get; }
    bool TrackRecorded { get; set; }
    float Amplitude { get; set; }
    string PointKey { get; set; }
    short Axle { get; set; }
    PointTracked OnTracked { get; set; }
    short Tracking(Human human);

    void Reset();
}
