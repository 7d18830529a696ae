/*
 * Pose helpers on Human and Keypoint. GravityLine averages up to five torso keypoints into one
 * point and returns a vertical segment from it down to human.MaxY. AsPointF copies a keypoint's X
 * and Y into a PointF, and ToCenterPoint passes a keypoint sequence to PostureUtility.CenterPoint.
 */
using System.Drawing;
using Zalvevan.AiSports.Inferences.Things;

namespace Zalvevan.AiSports.Postures;

public static class Extensions
{
    /// <summary>
    /// 计算骨架的重心
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    public static PointF[] GravityLine(this Human human)
    {
        // A null human throws, but a human with none of the torso points does not throw here.
        if (human == null)
        {
            throw new ArgumentNullException(nameof(human));
        }
        //身体关键点
        var bodyKeyNames = new[]
        {
            "left_shoulder",
            "right_shoulder",
            "left_hip",
            "right_hip",
            "neck"
        };
        var totalX = 0f;
        var totalY = 0f;
        var totalCount = 0;
        //遍历身体关键点
        for (var i = 0; i < bodyKeyNames.Length; i++)
        {
            var keyName = bodyKeyNames[i];
            //查询坐标点信息
            var keypoint = human.Keypoints.FirstOrDefault(m => m.Name == keyName);
            // Missing names are skipped, so the average uses only the points found; if a name
            // occurs twice, only the first match counts.
            if (keypoint == null)
            {
                continue;
            }

            //匹配到坐标点的累加坐标
            totalX += keypoint.X;
            totalY += keypoint.Y;
            totalCount++;
        }
        //计算重心
        var gravityX = totalX / totalCount;
        // Example: shoulders at (100,50) and (140,50) and nothing else give (120,50). With no
        // match, totalCount is 0 and both coordinates are float 0/0, which is NaN.
        var gravityY = totalY / totalCount;
        //上方坐标
        var upper = new PointF(gravityX, gravityY);
        //下方坐标
        var lower = new PointF(gravityX, human.MaxY);
        //返回结果
        return new[]
        {
            upper,
            lower
        };
    }

    /// <summary>
    /// 将<see cref="Keypoint"/>转为<see cref="PointF"/>
    /// </summary>
    public static PointF AsPointF(this Keypoint keypoint)
    {
        return new PointF
        {
            X = keypoint.X,
            Y = keypoint.Y
        };
    }

    /// <summary>
    /// <see cref="Keypoint"/>列表转中心点坐标
    /// </summary>
    public static PointF ToCenterPoint(this IEnumerable<Keypoint> keypoints)
    {
        // Null, empty or single-point input throws, just as in CenterPoint.
        return PostureUtility.CenterPoint(keypoints);
    }
}
