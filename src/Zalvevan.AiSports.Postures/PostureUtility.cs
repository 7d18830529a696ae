/*
 * Static keypoint helpers: a map from keypoint names to Chinese labels, the Description text of a
 * CameraViews value, the angle at the vertex of three points with a check against an expected
 * angle, the IoU overlap of two boxes, and the mean position of a set of keypoints.
 */
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures;

public static class PostureUtility
{
    /// <summary>
    /// 获取骨架关键点名称映射
    /// </summary>
    public static Dictionary<string, string> GetBodyKeyNameMaps()
    {
        // A new dictionary is built on every call, so a caller can change its copy safely. It
        // covers 17 names and has no "neck" entry.
        return new Dictionary<string, string>
        {
            ["nose"] = "鼻子",
            ["left_eye"] = "左眼",
            ["right_eye"] = "右眼",
            ["left_ear"] = "左耳",
            ["right_ear"] = "右耳",
            ["left_shoulder"] = "左肩",
            ["left_elbow"] = "左肘",
            ["left_wrist"] = "左腕",
            ["right_shoulder"] = "右肩",
            ["right_elbow"] = "右肘",
            ["right_wrist"] = "右腕",
            ["left_hip"] = "左胯",
            ["left_knee"] = "左膝",
            ["left_ankle"] = "左踝",
            ["right_hip"] = "右胯",
            ["right_knee"] = "右膝",
            ["right_ankle"] = "右踝"
        };
    }
    /// <summary>
    /// 获取枚举描述
    /// </summary>
    public static string GetCameraViewName(CameraViews view)
    {
        var type = typeof(CameraViews);
        var name = Enum.GetName(type, view);
        // A value not defined in CameraViews has no name, and GetMember then throws. A member
        // without [Description] returns null.
        var attribute = type.GetMember(name).First().GetCustomAttribute<DescriptionAttribute>();
        return attribute?.Description;
    }  
  
    /// <summary>  
    /// 计算三点构成的夹角  
    /// </summary>  
    /// <returns>取值范围：0~180</returns>  
    public static float Angle(PointF? center, PointF? second, PointF? third)  
    {  
        // Missing input returns -1, outside the 0~180 range, rather than throwing.
        if (center == null || second == null || third == null)  
        {  
            return -1;  
        }  
  
        var dx1 = second.Value.X - center.Value.X;  
        var dy1 = second.Value.Y - center.Value.Y;  
  
        var dx2 = third.Value.X - center.Value.X;  
        var dy2 = third.Value.Y - center.Value.Y;  
  
        var dotProduct = dx1 * dx2 + dy1 * dy2;  
        var distance1 = Math.Sqrt(dx1 * dx1 + dy1 * dy1);  
        var distance2 = Math.Sqrt(dx2 * dx2 + dy2 * dy2);  
  
        // Cosine equals the dot product divided by the product of the lengths. Example: vertex
        // (0,0) with points (1,0) and (1,1) gives dot 1 and lengths 1 and √2, so the cosine is
        // about 0.707 and the angle 45°. If a point equals the vertex, a length is 0 and the
        // result is NaN, which the clamps do not catch.
        var cosine = dotProduct / (distance1 * distance2);  
  
        // 确保 cosine 值在有效范围内，以准确地使用反余弦计算  
        if (cosine > 1)  
            cosine = 1;  
        if (cosine < -1)  
            cosine = -1;  
  
        // 返回新向量与参照向量之间的夹角（以度为单位）  
        return (float)(Math.Acos(cosine) * 180.0 / Math.PI);  
    }

    /// <summary>
    /// 计算三点构成的夹角
    /// </summary>
    /// <returns>取值范围：0~180</returns>
    public static float Angle(Keypoint center, Keypoint second, Keypoint third)
    {
        // Unlike the PointF? overload, a null keypoint throws instead of returning -1.
        if (center == null)
        {
            throw new ArgumentNullException(nameof(center));
        }
        if (second == null)
        {
            throw new ArgumentNullException(nameof(second));
        }
        if (third == null)
        {
            throw new ArgumentNullException(nameof(third));
        }
        return Angle(center.AsPointF(), second.AsPointF(), third.AsPointF());
    }

    /// <summary>
    /// 角度范围断言
    /// </summary>
    /// <param name="angle">实际角度</param>
    /// <param name="expect">期望角度</param>
    /// <param name="offset">角度上下探箱范围</param>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static bool AssertAngle(float angle, float expect, float offset)
    {
        // A -1 returned by Angle for missing points fails here and throws.
        if (angle < 0f || angle > 180f)
        {
            throw new ArgumentOutOfRangeException(nameof(angle), "期望角度取值范围：0~180");
        }
        if (expect < 0f || expect > 180f)
        {
            throw new ArgumentOutOfRangeException(nameof(expect), "期望角度取值范围：0~180");
        }
        if (offset < 0f || offset > 90)
        {
            throw new ArgumentOutOfRangeException(nameof(offset), "容忍角度取值范围：0~90");
        }
        // Both bounds are inclusive. Example: expect 90 with offset 10 accepts 80 through 100.
        // Expect 5 with offset 10 gives a lower bound of -5, which only widens the window.
        var left = expect - offset;
        var right = expect + offset;
        return angle >= left && angle <= right;
    }

    /// <summary>
    /// 计算骨架框的重叠率
    /// </summary>
    public static float IoU(BoundingBox box1, BoundingBox box2)
    {
        //计算交集区域
        var interWidth = Math.Min(box1.RightX, box2.RightX) - Math.Max(box1.X, box2.X);
        // On each axis the overlap is the smaller far edge (RightX, BottomY) minus the larger near
        // edge (X, Y). A negative value means the boxes miss each other on that axis.
        var interHeight = Math.Min(box1.BottomY, box2.BottomY) - Math.Max(box1.Y, box2.Y);
        //修正计算比较
        interWidth = Math.Max(0, interWidth);
        // Without this clamp, two negative overlaps would multiply to a positive area.
        interHeight = Math.Max(0, interHeight);
        //计算交集
        var intersection = interWidth * interHeight;
        //计算并集
        var union = box1.Width * box1.Height + box2.Width * box2.Height - intersection;
        // Example: 10×10 boxes at X 0 and X 5 with the same Y share 5×10 = 50. The union is
        // 100+100−50 = 150, so IoU is 50/150.
        var iou = intersection / union;

        return iou;
    }
      
    /// <summary>
    /// 计算关节点数组重心
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static PointF CenterPoint(IEnumerable<Keypoint> keypoints)
    {
        // Null or empty input throws ArgumentNullException, and a single point throws
        // ArgumentOutOfRangeException. The sequence is enumerated several times (Any, Count, two
        // Sums), so a lazy source is re-run each time.
        if (keypoints == null || !keypoints.Any())
        {
            throw new ArgumentNullException(nameof(keypoints));
        }
        var count = keypoints.Count();
        if (count < 2)
        {
            throw new ArgumentOutOfRangeException(nameof(keypoints), "关节点个数要大于1");
        }
        var centerX = keypoints.Sum(m => m.X);
        var centerY = keypoints.Sum(m => m.Y);
        // The result is the plain mean: (0,0) and (4,2) give (2,1).
        return new PointF(centerX / count, centerY / count);
    }
}
