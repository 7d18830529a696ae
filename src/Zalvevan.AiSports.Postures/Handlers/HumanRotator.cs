using System.Drawing;
using System.Linq;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences;
using Zalvevan.AiSports.Postures;

namespace PostureRules;

#region Human
internal class HumanRotator : IHumanRotator
{
    internal HumanRotator()
    {
        LicenseValidator.Validate();
    }
    #region Private Methods
    /// <summary>
    /// 关键点围绕特定点旋转
    /// </summary>
    private void RotatePoint(float pivotX, float pivotY, Keypoint keypoint, float angleDegrees)
    {
        if (Math.Abs(angleDegrees) < 1 || Math.Abs(angleDegrees) > 180)
        {
            throw new ArgumentOutOfRangeException(Messages.afn());
        }
        // 将角度转换为弧度
        var angleRadians = Math.PI * angleDegrees / 180.0;

        // 计算点相对于特定点的位置
        var dx = keypoint.X - pivotX;
        var dy = keypoint.Y - pivotY;

        // 计算旋转后的位置
        var rotatedX = dx * Math.Cos(angleRadians) + dy * Math.Sin(angleRadians);
        var rotatedY = dy * Math.Cos(angleRadians) - dx * Math.Sin(angleRadians);

        // 更新点的位置
        var x = rotatedX + pivotX;
        var y = rotatedY + pivotY;
        keypoint.X = (float)x;
        keypoint.Y = (float)y;
    }
    #endregion

    #region Public Methods
    public Human Mirror(Human human)
    {
        if (human == null)
        {
            throw new ArgumentNullException(Messages.uq());
        }

        var clonehumn = human.Clone();
        foreach (var k in clonehumn.Keypoints)
        {
            k.X = clonehumn.Width - k.X;
            if (k.Name.StartsWith(Messages.afo()))
            {
                k.Name = k.Name.Replace(Messages.afo(), Messages.afp());
            }
            else if (k.Name.StartsWith(Messages.afp()))
            {
                k.Name = k.Name.Replace(Messages.afp(), Messages.afo());
            }
        }

        return clonehumn;
    }

    public Human Rotate(Human human, float angle)
    {
        if (human == null)
        {
            throw new ArgumentNullException(Messages.uq());
        }

        var clonehumn = human.Clone();
        if (Math.Abs(angle) < 1 || angle < -180 || float.IsNaN(angle))
        {
            return clonehumn;
        }
        var humanbox = clonehumn.GetBodyRange();
        var pivotX = humanbox.Width / 2 + humanbox.X;
        var pivotY = humanbox.Height / 2 + humanbox.Y;
        foreach (var k in clonehumn.Keypoints)
        {
            RotatePoint(pivotX, pivotY, k, angle);
        }

        return clonehumn;
    }

    public Human RotateToUpright(Human human)
    {
        if (human == null)
        {
            throw new ArgumentNullException(Messages.uq());
        }

        var clonehumn = human.Clone();
        var humanbox = clonehumn.GetBodyRange();
        var p1 = new PointF();
        p1.X = humanbox.Width / 2 + humanbox.X;
        p1.Y = humanbox.Height / 2 + humanbox.Y;
        var p2 = new PointF(p1.X, 0);
        var kk = human.Keypoints.FirstOrDefault(x => x.Name == Messages.ur());
        if (kk == null)
        {
            return clonehumn;
        }
        var p3 = new PointF(kk.X, kk.Y);

        var angle = PostureUtility.Angle(p1, p2, p3);
        if (kk.X < p1.X)
        {
            angle = -angle;
        }
        return Rotate(clonehumn, angle);
    }
    #endregion
}
#endregion
