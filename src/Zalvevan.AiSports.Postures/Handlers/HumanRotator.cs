/*
 * Builds transformed copies of a Human pose. Mirror flips every keypoint horizontally across the
 * pose's Width and swaps two name prefixes. Rotate turns all keypoints about the centre of the
 * range from GetBodyRange. RotateToUpright measures how far one named keypoint leans from the
 * vertical through that centre and hands that angle to Rotate. Each public method rejects a null
 * pose and works on the object returned by human.Clone().
 */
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
        // Magnitudes below 1 or above 180 degrees throw. NaN passes this test because both
        // comparisons are false, which is why Rotate filters NaN before calling here.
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

        var clone = human.Clone();
        foreach (var k in clone.Keypoints)
        {
            // Reflects across the pose's full width, not the body range: with Width 640, X = 100
            // becomes 540.
            k.X = clone.Width - k.X;
            // The else-if keeps a name just renamed from the first prefix from being swapped back.
            // Replace changes every occurrence of the prefix text, not only the leading one.
            if (k.Name.StartsWith(Messages.afo()))
            {
                k.Name = k.Name.Replace(Messages.afo(), Messages.afp());
            }
            else if (k.Name.StartsWith(Messages.afp()))
            {
                k.Name = k.Name.Replace(Messages.afp(), Messages.afo());
            }
        }

        return clone;
    }

    public Human Rotate(Human human, float angle)
    {
        if (human == null)
        {
            throw new ArgumentNullException(Messages.uq());
        }

        var clone = human.Clone();
        if (Math.Abs(angle) < 1 || Math.Abs(angle) > 180 || float.IsNaN(angle))
        {
            return clone;
        }
        var bodyRange = clone.GetBodyRange();
        var pivotX = bodyRange.Width / 2 + bodyRange.X;
        var pivotY = bodyRange.Height / 2 + bodyRange.Y;
        foreach (var k in clone.Keypoints)
        {
            RotatePoint(pivotX, pivotY, k, angle);
        }

        return clone;
    }

    public Human RotateToUpright(Human human)
    {
        if (human == null)
        {
            throw new ArgumentNullException(Messages.uq());
        }

        var clone = human.Clone();
        var bodyRange = clone.GetBodyRange();
        var center = new PointF();
        center.X = bodyRange.Width / 2 + bodyRange.X;
        center.Y = bodyRange.Height / 2 + bodyRange.Y;
        var top = new PointF(center.X, 0);
        var nose = human.Keypoints.FirstOrDefault(x => x.Name == Messages.ur());
        if (nose == null)
        {
            return clone;
        }
        var nosePoint = new PointF(nose.X, nose.Y);

        var angle = PostureUtility.Angle(center, top, nosePoint);
        // A keypoint right of centre keeps a positive angle, which Rotate applies counterclockwise
        // on screen. One left of centre is negated so it turns clockwise. Results under 1 degree
        // leave the pose unrotated.
        if (nose.X < center.X)
        {
            angle = -angle;
        }
        return Rotate(clone, angle);
    }
    #endregion
}
#endregion
