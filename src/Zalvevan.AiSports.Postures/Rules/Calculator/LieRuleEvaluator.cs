/*
 * Decides whether a person is lying down by running HorizontalRuleEvaluator on two joint chains of
 * one body side. For each side, the hip must be the level center between shoulder and knee, and
 * then the knee the level center between hip and ankle. The left side is checked first, and the
 * right side only if the left fails. Both sides use the rule's Offset and this checker's
 * threshold.
 */
using System;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

/// <summary>
/// 躺下
/// </summary>
internal class LieRuleEvaluator : PostureRuleChecker
{
    private CalcLieRule rule;

    private readonly string Id = "LIE_RULE_ID";

    /// <summary>
    /// 躺下
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public LieRuleEvaluator(CalcBaseRule rule, float threshold) : base(threshold)
    {
        if (rule == null)
            throw new ArgumentNullException("CalcBaseRule");
        if (!(rule is CalcLieRule))
            throw new ArgumentException($"{rule.Name}不是躺下规则");

        LieRule = rule as CalcLieRule;
    }

    /// <summary>
    /// 躺下
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public LieRuleEvaluator(CalcLieRule rule, float threshold = 0.3f) : base(threshold)
    {
        LieRule = rule ?? throw new ArgumentNullException("CalcBaseRule");
    }

    public override string RuleName => Id;

    public CalcLieRule LieRule
    {
        get => rule;
        set => rule = value;
    }

    /// <summary>
    /// 躺下判断
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    private bool CheckLying(Human human)
    {
        var rule = LieRule;

        // Only Offset comes from LieRule; all keypoint names are fixed here. This first test
        // covers shoulder, hip and knee around the hip.
        var horizontalRule = new CalcHorizontalRule()
        {
            CenterKey = KeypointNames.LeftHip,
            LeftKey = KeypointNames.LeftShoulder,
            RightKey = KeypointNames.LeftKnee,

            Offset = rule.Offset
        };

        var evaluator = new HorizontalRuleEvaluator(horizontalRule, GetThreshold());

        if (!evaluator.Evaluate(human))
            return false;

        // Changing the same rule object retargets the existing evaluator, which holds a reference
        // to this instance. The second test is only reached when the first passed.
        horizontalRule.CenterKey = KeypointNames.LeftKnee;
        horizontalRule.LeftKey = KeypointNames.LeftHip;
        horizontalRule.RightKey = KeypointNames.LeftAnkle;

        if (!evaluator.Evaluate(human))
            return false;

        return true;
    }

    /// <summary>
    /// 左或右躺
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    private bool CheckSideLying(Human human)
    {
        var rule = LieRule;

        var horizontalRule = new CalcHorizontalRule()
        {
            CenterKey = KeypointNames.RightHip,
            LeftKey = KeypointNames.RightShoulder,
            RightKey = KeypointNames.RightKnee,

            Offset = rule.Offset
        };

        var evaluator = new HorizontalRuleEvaluator(horizontalRule, GetThreshold());

        if (!evaluator.Evaluate(human))
            return false;

        // The same two-stage test as CheckLying, on the right-side keypoints.
        horizontalRule.CenterKey = KeypointNames.RightKnee;
        horizontalRule.LeftKey = KeypointNames.RightHip;
        horizontalRule.RightKey = KeypointNames.RightAnkle;

        if (!evaluator.Evaluate(human))
            return false;

        return true;
    }

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    public override bool Evaluate(Human human)
    {
        if (human == null)
            throw new ArgumentNullException("human");

        var rule = LieRule;
        // A rule that fails Validate yields false before any keypoint is examined.
        if (!rule.Validate())
            return false;

        // Short-circuit OR: CheckSideLying runs only when the left-side chain is not level.
        var lying = CheckLying(human) || CheckSideLying(human);

        if (!lying)
            DebugTracker.Output($"似顔绘-{rule.Name}", "没有躺下");

        return lying;
    }
}
