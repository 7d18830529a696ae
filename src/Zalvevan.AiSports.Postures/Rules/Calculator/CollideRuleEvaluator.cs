/*
 * Checks whether every listed keypoint of a person falls inside a square window around one center
 * point. The center is the rule's CollideX and CollideY or, if either is missing, the keypoint
 * named first in rule.Points. The window's half-size is rule.Scope or, when that is null, half the
 * shoulder span from ShoulderByAvg. Evaluate walks rule.Points, calls Contains for each, and stops
 * with false at the first point outside the window.
 */
using System;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

/// <summary>
/// 碰撞计算
/// </summary>
internal class CollideRuleEvaluator : PostureRuleChecker
{
    /// <summary>
    /// Backing field for CollideRule; the public setter can set it to null, which Evaluate rejects
    /// with a NullReferenceException.
    /// </summary>
    private CalcCollideRule rule;

    private readonly string Id = "bef3a2aaa41a4d3099177c2ab4bf7e1d";

    /// <summary>
    /// 碰撞计算
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    public CollideRuleEvaluator(CalcBaseRule rule, float threshold) : base(threshold)
    {
        // Accepts a general base rule, so any rule kind other than a collide rule is rejected here
        // at construction instead of failing during evaluation.
        if (rule == null)
            throw new ArgumentNullException("CalcBaseRule");
        if (!(rule is CalcCollideRule))
            throw new ArgumentException($"{rule.Name}不是碰撞规则");

        CollideRule = rule as CalcCollideRule;
    }

    /// <summary>
    /// 碰撞计算
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public CollideRuleEvaluator(CalcCollideRule rule, float threshold = 0.3f) : base(threshold)
    {
        CollideRule = rule ?? throw new ArgumentNullException("CalcBaseRule");
    }


    public override string RuleName => Id;

    public CalcCollideRule CollideRule
    {
        get => rule;
        set => rule = value;
    }

    /// <summary>
    /// 获取人体平均宽度
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    private float ShoulderByAvg(Human human)
    {
        // Returns -1 when the person or either shoulder is missing. In Contains a scope of -1
        // makes the window empty, so every point fails. Example: shoulders at X=100 and X=160 give
        // 30, half the span.
        if (human == null)
            return -1;
        var left = FindKeypoint(human.Keypoints, KeypointNames.LeftShoulder, false);
        var right = FindKeypoint(human.Keypoints, KeypointNames.RightShoulder, false);
        if (left == null || right == null)
            return -1;
        return Math.Abs(right.X - left.X) / 2;
    }

    /// <summary>
    /// 判断是否碰撞
    /// </summary>
    /// <param name="human"></param>
    /// <param name="keyName"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    private bool Contains(Human human, string keyName, float x, float y)
    {
        // An explicit Scope wins over the shoulder value. Example: scope 30 and center (200, 300)
        // give the window [170, 230) by [270, 330). With scope 0 nothing passes, not even a point
        // at the center, because px >= x + 0 is then true.
        var scope = CollideRule.Scope ?? ShoulderByAvg(human);
        var part = FindKeypoint(human.Keypoints, keyName, false);
        if (part == null)
            return false;

        var px = part.X;
        // [x - scope, x + scope)
        if (px < x - scope || px >= x + scope)
            return false;

        var py = part.Y;
        // [y - scope, y + scope)
        if (py < y - scope || py >= y + scope)
            return false;

        return true;
    }

    public override bool Evaluate(Human human)
    {
        if (human == null)
            throw new ArgumentNullException("human");

        var rule = CollideRule;
        if (rule == null)
            throw new NullReferenceException();

        if (!rule.Validate())
            return false;

        // The -1 values are only placeholders: if either coordinate is null, both are replaced by
        // the base keypoint below.
        float centerX = rule.CollideX ?? -1;
        float centerY = rule.CollideY ?? -1;

        if (rule.CollideX == null || rule.CollideY == null)
        {
            // The first entry of Points serves as the center and is also checked in the loop. It
            // passes whenever scope is positive, since it lies exactly at the center.
            var basePoint = FindKeypoint(human, rule.Points[0], false);
            if (basePoint == null)
            {
                DebugTracker.Output($"碰撞计算-{rule.Name}", "没有基础轴", rule.Points[0]);
                return false;
            }

            centerX = basePoint.X;
            centerY = basePoint.Y;
        }

        foreach (var item in rule.Points)
        {
            if (!Contains(human, item, centerX, centerY))
            {
                DebugTracker.Output($"碰撞计算-{rule.Name}", "碰撞失败", item);
                return false;
            }
        }

        return true;
    }
}
