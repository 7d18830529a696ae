using Zalvevan.AiSports.Inferences.Things;

namespace Zalvevan.AiSports.Postures.Tests;

/// <summary>
/// Test poses in a 480x640 image (y grows downward), every keypoint scored 0.9.
/// </summary>
internal static class Poses
{
    public static Human Of(params (string Name, float X, float Y)[] points)
    {
        return new Human(points.Select(p => new Keypoint { Name = p.Name, X = p.X, Y = p.Y, Score = 0.9f }).ToList())
        {
            Width = 480,
            Height = 640,
            Score = 0.9f
        };
    }

    /// <summary>Standing upright, facing the camera (its left side on the image's right), arms hanging.</summary>
    public static Human Standing(float dy = 0) => Of(
        ("nose", 240, 100 + dy), ("left_eye", 250, 90 + dy), ("right_eye", 230, 90 + dy),
        ("left_ear", 260, 95 + dy), ("right_ear", 220, 95 + dy),
        ("left_shoulder", 280, 150 + dy), ("right_shoulder", 200, 150 + dy),
        ("left_elbow", 290, 220 + dy), ("right_elbow", 190, 220 + dy),
        ("left_wrist", 295, 290 + dy), ("right_wrist", 185, 290 + dy),
        ("left_hip", 265, 300 + dy), ("right_hip", 215, 300 + dy),
        ("left_knee", 265, 400 + dy), ("right_knee", 215, 400 + dy),
        ("left_ankle", 265, 500 + dy), ("right_ankle", 215, 500 + dy),
        ("left_heel", 265, 515 + dy), ("right_heel", 215, 515 + dy),
        ("left_big_toe", 265, 540 + dy), ("right_big_toe", 215, 540 + dy));

    /// <summary>Lying on the back, seen from the side: shoulder, hip, knee and ankle on one line.</summary>
    public static Human Lying(string side = "left") => Of(
        ("nose", 60, 395), ($"{side}_shoulder", 100, 400), ($"{side}_hip", 250, 400),
        ($"{side}_knee", 350, 400), ($"{side}_ankle", 450, 400));

    /// <summary>Changes one keypoint of a copy.</summary>
    public static Human With(this Human human, string name, float x, float y)
    {
        var copy = human.Clone();
        var point = copy.Keypoints.First(k => k.Name == name);
        point.X = x;
        point.Y = y;
        return copy;
    }
}
