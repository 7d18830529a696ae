/*
 * Negates one child rule: the rule held in LogicNotRule.Rule is turned into a checker with this
 * checker's threshold, and its result is inverted. Validation comes first and is not inverted, so
 * a NOT rule that fails Validate evaluates to false, not true.
 */
using System;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

/// <summary>
/// 逻辑非
/// </summary>
internal class LogicNotEvaluator : PostureRuleChecker
{
    private CalcLogicNotRule rule;

    private readonly string Id = "ebab8709b9c74ce9bd75f77ef2472dd4";

    /// <summary>
    /// 逻辑非
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public LogicNotEvaluator(CalcBaseRule rule, float threshold) : base(threshold)
    {
        if (rule == null)
            throw new ArgumentNullException("CalcBaseRule");
        if (!(rule is CalcLogicNotRule))
            throw new ArgumentException($"{rule.Name}不是非的逻辑规则");

        LogicNotRule = rule as CalcLogicNotRule;
    }

    /// <summary>
    /// 逻辑非
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public LogicNotEvaluator(CalcLogicNotRule rule, float threshold = 0.3f) : base(threshold)
    {
        LogicNotRule = rule ?? throw new ArgumentNullException("CalcBaseRule");
    }

    public override string RuleName => Id;

    public CalcLogicNotRule LogicNotRule
    {
        get => rule;
        set => rule = value;
    }

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    private bool EvaluateRule(Human human)
    {
        // An exception from CreateRule or from the child is not caught here and reaches the
        // caller. A child result of false becomes true; for example, a position rule that fails
        // makes this rule pass.
        return !CreateRule(LogicNotRule.Rule, GetThreshold()).Evaluate(human);
    }

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="NullReferenceException"></exception>
    public override bool Evaluate(Human human)
    {
        if (human == null)
            throw new ArgumentNullException("human");

        var rule = LogicNotRule;
        if (rule == null)
            throw new NullReferenceException();

        // This false is returned directly, without the inversion applied in EvaluateRule.
        if (!rule.Validate())
            return false;

        return EvaluateRule(human);
    }
}
