// Stand-in for the inference engine's pose types (Zalvevan.AiSports.Inferences.Things), which are not part
// of this source: only the members the library calls, written from its callers.
using System.Drawing;

namespace Zalvevan.AiSports.Inferences.Things;

/// <summary>
/// 人体关键点
/// </summary>
public class Keypoint
{
    public const string Nose = "nose";
    public const string LeftEye = "left_eye";
    public const string RightEye = "right_eye";
    public const string LeftEar = "left_ear";
    public const string RightEar = "right_ear";
    public const string LeftShoulder = "left_shoulder";
    public const string RightShoulder = "right_shoulder";
    public const string LeftElbow = "left_elbow";
    public const string RightElbow = "right_elbow";
    public const string LeftWrist = "left_wrist";
    public const string RightWrist = "right_wrist";
    public const string LeftHip = "left_hip";
    public const string RightHip = "right_hip";
    public const string LeftKnee = "left_knee";
    public const string RightKnee = "right_knee";
    public const string LeftAnkle = "left_ankle";
    public const string RightAnkle = "right_ankle";
    public const string ANKLE_LEFT = LeftAnkle;
    public const string ANKLE_RIGHT = RightAnkle;
    public const string KNEE_LEFT = LeftKnee;
    public const string KNEE_RIGHT = RightKnee;
    public const string HEEL_FOOT_LEFT = "left_heel";
    public const string HEEL_FOOT_RIGHT = "right_heel";
    public const string TIPTOE_LEFT = "left_big_toe";
    public const string TIPTOE_RIGHT = "right_big_toe";
    public const string LEFT = "left";
    public const string RIGHT = "right";
    /// <summary>姿态对比的手臂部位</summary>
    public const string LeftHand = "left_hand";
    public const string RightHand = "right_hand";

    public string Name { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
    public float Score { get; set; }
}

/// <summary>
/// 人体姿态：关键点与画面尺寸
/// </summary>
public class Human
{
    public Human()
    {
        Keypoints = [];
    }

    public Human(List<Keypoint> keypoints)
    {
        Keypoints = keypoints ?? throw new ArgumentNullException(nameof(keypoints));
    }

    public List<Keypoint> Keypoints { get; set; }
    public float Width { get; set; }
    public float Height { get; set; }
    public float Score { get; set; }

    /// <summary>
    /// 最低关键点的纵坐标
    /// </summary>
    public float MaxY => Keypoints.Max(k => k.Y);

    public Human Clone()
    {
        var keypoints = Keypoints.Select(k => new Keypoint { Name = k.Name, X = k.X, Y = k.Y, Score = k.Score }).ToList();
        return new Human(keypoints) { Width = Width, Height = Height, Score = Score };
    }

    /// <summary>
    /// 关键点的外接矩形
    /// </summary>
    public RectangleF GetBodyRange()
    {
        var left = Keypoints.Min(k => k.X);
        var top = Keypoints.Min(k => k.Y);
        return new RectangleF(left, top, Keypoints.Max(k => k.X) - left, Keypoints.Max(k => k.Y) - top);
    }
}

/// <summary>
/// 物体标签
/// </summary>
public class ThingLabel
{
    public string Key { get; set; }
    public string Name { get; set; }
}

/// <summary>
/// 物体的多边形遮罩
/// </summary>
public class MaskLayer
{
    public MaskLayer(params SixLabors.ImageSharp.PointF[] points)
    {
        Points = points;
    }

    public SixLabors.ImageSharp.PointF[] Points { get; }
    public float MinX => Points.Min(p => p.X);
    public float MaxX => Points.Max(p => p.X);

    /// <summary>
    /// 点是否在多边形内（射线法）
    /// </summary>
    public bool IsInside(SixLabors.ImageSharp.PointF point)
    {
        var inside = false;
        for (int i = 0, j = Points.Length - 1; i < Points.Length; j = i++)
        {
            var a = Points[i];
            var b = Points[j];
            if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
            {
                inside = !inside;
            }
        }
        return inside;
    }
}

/// <summary>
/// 物体识别框
/// </summary>
public class BoundingBox
{
    public float X { get; set; }
    public float Y { get; set; }
    public float Width { get; set; }
    public float Height { get; set; }
    public float RightX => X + Width;
    public float BottomY => Y + Height;
    public ThingLabel Label { get; set; }
    public MaskLayer MaskLayer { get; set; }
}
