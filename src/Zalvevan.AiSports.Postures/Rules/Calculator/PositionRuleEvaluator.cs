/*
 * Checks that one keypoint lies on a given side of a reference keypoint by at least a minimum
 * distance. Both keypoints are looked up with the rule's Relaxed flag. The distance is Scope or,
 * when that is null, the full shoulder span. Above and Below compare Y, Left and Right compare X,
 * and any other Position value throws.
 */
using System;
using System.Linq;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

/// <summary>
/// 位置
/// </summary>
internal class PositionRuleEvaluator : PostureRuleChecker
{
    private CalcPositionRule rule;

    private readonly string Id = "70426f4d8dcc4208acb83d49473e8f24";

    /// <summary>
    /// 位置
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    public PositionRuleEvaluator(CalcBaseRule rule, float threshold) : base(threshold)
    {
        if (rule == null)
            throw new ArgumentNullException("CalcBaseRule");
        if (!(rule is CalcPositionRule))
            throw new ArgumentException($"{rule.Name}不是位置规则");

        PositionRule = rule as CalcPositionRule;
    }

    /// <summary>
    /// 位置
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public PositionRuleEvaluator(CalcPositionRule rule, float threshold = 0.3f) : base(threshold)
    {
        PositionRule = rule ?? throw new ArgumentNullException("CalcBaseRule");
    }


    public override string RuleName => Id;

    public CalcPositionRule PositionRule
    {
        get => rule;
        set => rule = value;
    }

    /// <summary>
    /// Returns the whole horizontal shoulder span, not half of it as the collide check does, or -1
    /// when a shoulder is missing, which Evaluate treats as a failure.
    /// </summary>
    private float ShoulderByAvg(System.Collections.Generic.IEnumerable<Keypoint> keypoints)
    {
        // Evaluate calls this only after finding two keypoints, so the list is not empty on that
        // path.
        if (keypoints == null || !keypoints.Any())
            throw new ArgumentNullException("ShoulderByAvg");

        var left = FindKeypoint(keypoints, KeypointNames.LeftShoulder, PositionRule.Relaxed);
        var right = FindKeypoint(keypoints, KeypointNames.RightShoulder, PositionRule.Relaxed);
        if (left == null || right == null)
            return -1;
        return Math.Abs(right.X - left.X);
    }

    /// <summary>
    /// 计算位置
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    public override bool Evaluate(Human human)
    {
        if (human == null)
            throw new ArgumentNullException("human");

        var rule = PositionRule;

        if (rule == null)
            throw new NullReferenceException();

        if (!rule.Validate())
            return false;


        var reference = FindKeypoint(human.Keypoints, rule.ReferenceKey, rule.Relaxed);
        var position = FindKeypoint(human.Keypoints, rule.PositionKey, rule.Relaxed);

        // A missing reference or position keypoint fails the rule without any debug output.
        if (reference == null || position == null)
            return false;

        // Example: shoulders at X=100 and X=160 with Scope null give a minimum distance of 60.
        var scope = rule.Scope ?? ShoulderByAvg(human.Keypoints);
        if (scope < 0)
            return false;

        var result = false;
        switch (rule.Position)
        {
            case PosePositions.Above:
                // Smaller Y counts as above. Example: reference Y=300, position Y=200, scope 60:
                // 200 < 300 and the gap of 100 is at least 60, so it passes; with position Y=260
                // the gap of 40 fails.
                result = position.Y < reference.Y && Math.Abs(reference.Y - position.Y) >= scope;
                break;
            case PosePositions.Below:
                result = position.Y > reference.Y && Math.Abs(reference.Y - position.Y) >= scope;
                break;
            case PosePositions.Left:
                // Left means a smaller X. Equal coordinates fail every direction, because each
                // case needs a strict inequality.
                result = position.X < reference.X && Math.Abs(reference.X - position.X) >= scope;
                break;
            case PosePositions.Right:
                result = position.X > reference.X && Math.Abs(reference.X - position.X) >= scope;
                break;
            default:
                throw new Exception($"位置{rule.Position}不存在，仅支持Ⓛ @🈷砋 🈷庶 ⓡⓘⓖⓗⓣ");
        }
        if (!result)
        {
            DebugTracker.Output($"位置计算-{rule.Name}", "位置验证失败", rule.Position);
        }
        return result;
    }
}
