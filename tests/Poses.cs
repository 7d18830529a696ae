using Zalvevan.AiSports.Inferences.Things;

namespace Zalvevan.AiSports.Postures.Tests;

/// <summary>
/// Test poses in a 480x640 image (y grows downward), every keypoint scored 0.9.
/// </summary>
internal static class Poses
{
    public static Human Of(params (string Name, float X, float Y)[] points)
    {
        // Width and Height must match the 480x640 frame: the whole-in-frame check and Mirror both
        // use them.
        return new Human(points.Select(p => new Keypoint { Name = p.Name, X = p.X, Y = p.Y, Score = 0.9f }).ToList())
        {
            Width = 480,
            Height = 640,
            Score = 0.9f
        };
    }

    /// <summary>Seen from the side: each part but the nose stands for both its left_ and right_ keypoint.</summary>
    public static Human Side(params (string Part, float X, float Y)[] parts)
    {
        // Part names must be the suffix of the Keypoint names ("shoulder" gives left_shoulder and
        // right_shoulder).
        return Of(parts.SelectMany(p => p.Part == "nose"
            ? [p]
            : new[] { ($"left_{p.Part}", p.X, p.Y), ($"right_{p.Part}", p.X, p.Y) }).ToArray());
    }

    /// <summary>Standing upright, facing the camera (its left side on the image's right), arms hanging.</summary>
    public static Human Standing() => Of(
        ("nose", 240, 100), ("left_eye", 250, 90), ("right_eye", 230, 90),
        ("left_ear", 260, 95), ("right_ear", 220, 95),
        ("left_shoulder", 280, 150), ("right_shoulder", 200, 150),
        ("left_elbow", 290, 220), ("right_elbow", 190, 220),
        ("left_wrist", 295, 290), ("right_wrist", 185, 290),
        ("left_hip", 265, 300), ("right_hip", 215, 300),
        ("left_knee", 265, 400), ("right_knee", 215, 400),
        ("left_ankle", 265, 500), ("right_ankle", 215, 500),
        ("left_heel", 265, 515), ("right_heel", 215, 515),
        ("left_big_toe", 265, 540), ("right_big_toe", 215, 540));

    /// <summary>Lying on the back, seen from the side: shoulder, hip, knee and ankle on one line.</summary>
    public static Human Lying(string side = "left") => Of(
        ("nose", 60, 395), ($"{side}_shoulder", 100, 400), ($"{side}_hip", 250, 400),
        ($"{side}_knee", 350, 400), ($"{side}_ankle", 450, 400));

    /// <summary>Moves a copy of the whole pose.</summary>
    public static Human Shift(this Human human, float dx, float dy)
    {
        // Copied so that one base pose can be shifted many times without changing it.
        var copy = human.Clone();
        copy.Keypoints.ForEach(k => { k.X += dx; k.Y += dy; });
        return copy;
    }

    /// <summary>Changes one keypoint of a copy.</summary>
    public static Human With(this Human human, string name, float x, float y)
    {
        var copy = human.Clone();
        // Throws when the pose has no keypoint of that name.
        var point = copy.Keypoints.First(k => k.Name == name);
        point.X = x;
        point.Y = y;
        return copy;
    }
}
