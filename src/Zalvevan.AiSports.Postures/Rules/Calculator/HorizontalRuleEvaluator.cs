/*
 * Decides whether three keypoints, a center and its left and right neighbours, lie on a roughly
 * horizontal line. If the rule names no center, IsHorizontal appends a temporary midpoint keypoint
 * to the person under ComputeZeroKey. Evaluate then removes the last keypoint once the check ends,
 * so the person's keypoint list changes during the call. The test first asks an AngleRuleChecker
 * whether the angle at the center is 180 within Offset. It then requires each side to make 90
 * within Offset with a vertical line through the center.
 */
using System;
using System.Drawing;
using System.Linq;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

/// <summary>
/// 水平计算
/// </summary>
internal class HorizontalRuleEvaluator : PostureRuleChecker
{
    private CalcHorizontalRule rule;

    private readonly string Id = "9562d489414e4142bf85e2cf02b69b0f";

    /// <summary>
    /// 水平计算
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public HorizontalRuleEvaluator(CalcBaseRule rule, float threshold) : base(threshold)
    {
        if (rule == null)
            throw new ArgumentNullException("CalcBaseRule");
        if (!(rule is CalcHorizontalRule))
            throw new ArgumentException($"{rule.Name}不是角度规则");

        HorizontalRule = rule as CalcHorizontalRule;
    }

    /// <summary>
    /// 水平计算
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public HorizontalRuleEvaluator(CalcHorizontalRule rule, float threshold = 0.3f) : base(threshold)
    {
        HorizontalRule = rule ?? throw new ArgumentNullException("CalcBaseRule");
    }

    public override string RuleName => Id;

    public CalcHorizontalRule HorizontalRule
    {
        get => rule;
        set => rule = value;
    }

    private bool IsHorizontal(Human human)
    {
        var rule = HorizontalRule;
        var centerKey = string.Empty;

        // A blank CenterKey means the center is the midpoint of the left and right keypoints.
        // Example: left (100, 200) and right (300, 220) give (200, 210), because half the
        // difference plus the smaller value equals the average.
        if (string.IsNullOrWhiteSpace(rule.CenterKey))
        {
            centerKey = ComputeZeroKey;

            var left = FindKeypoint(human, rule.LeftKey, false);
            var right = FindKeypoint(human, rule.RightKey, false);

            // This early return happens before any keypoint is appended.
            if (left == null || right == null)
                return false;

            // Appended at the end of the list, where Evaluate later removes it by index.
            human.Keypoints.Add(new Keypoint()
            {
                X = (Math.Abs(right.X - left.X) / 2) + Math.Min(right.X, left.X),
                Y = (Math.Abs(right.Y - left.Y) / 2) + Math.Min(right.Y, left.Y),
                Score = 1.0f,
                Name = centerKey,
            });
        }
        else
        {
            centerKey = rule.CenterKey;
        }

        // The straight-line test is handed to an angle rule built here, with the same threshold
        // and Offset, that expects 180 at the center.
        if (!new AngleRuleChecker(new CalcAngleRule()
        {
            Angle = 180,
            AngleKey = centerKey,
            SecondKey = rule.LeftKey,
            ThirdKey = rule.RightKey,

            Offset = rule.Offset
        }, GetThreshold()).Evaluate(human))
            return false;

        var op = FindKeypoint(human, centerKey, false).AsPointF();
        var l = FindKeypoint(human, rule.LeftKey, false).AsPointF();
        var r = FindKeypoint(human, rule.RightKey, false).AsPointF();
        // p0 has the center's X at Y=0, so op to p0 is a vertical reference line; a level arm
        // makes 90 with it on either side.
        var p0 = new PointF() { X = op.X, Y = 0 };

        if (!PostureUtility.AssertAngle(PostureUtility.Angle(op, p0, l), 90, rule.Offset))
            return false;
        if (!PostureUtility.AssertAngle(PostureUtility.Angle(op, p0, r), 90, rule.Offset))
            return false;

        return true;
    }

    /// <summary>
    /// 计算水平
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="NullReferenceException"></exception>
    public override bool Evaluate(Human human)
    {
        if (human == null)
            throw new ArgumentNullException("human");

        var rule = HorizontalRule;
        if (rule == null)
            throw new NullReferenceException();

        if (!rule.Validate())
            return false;

        var result = IsHorizontal(human);

        // Runs after IsHorizontal whatever its result and removes the last entry, which is where
        // the synthetic midpoint was appended.
        if (human.Keypoints.Any(k => k.Name.StartsWith(ComputeZero)))
        {
            human.Keypoints.RemoveAt(human.Keypoints.Count - 1);
        }

        if (!result)
            DebugTracker.Output($"似顔绘-{rule.Name}", $"{nameof(HorizontalRuleEvaluator)}-计算：", rule.LeftKey, rule.CenterKey, rule.RightKey);

        return result;
    }
}
