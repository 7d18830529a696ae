/*
 * Combines child rules with logical OR. Each entry of LogicOrRule.Rules gets a checker from
 * CreateRule using this checker's threshold. The first child that passes ends the loop with true.
 * An empty list yields false, and a rule that fails Validate yields false without evaluating any
 * child.
 */
using System;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

/// <summary>
/// 逻辑或
/// </summary>
internal class LogicOrEvaluator : PostureRuleChecker
{
    private CalcLogicOrRule rule;

    private readonly string Id = "caa00d815dcf472ebf3aeb8234de2120";

    /// <summary>
    /// 逻辑或
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public LogicOrEvaluator(CalcBaseRule rule, float threshold) : base(threshold)
    {
        if (rule == null)
            throw new ArgumentNullException("CalcBaseRule");
        if (!(rule is CalcLogicOrRule))
            throw new ArgumentException($"{rule.Name}不是逻辑规则");

        LogicOrRule = rule as CalcLogicOrRule;
    }

    /// <summary>
    /// 逻辑或
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public LogicOrEvaluator(CalcLogicOrRule rule, float threshold = 0.3f) : base(threshold)
    {
        LogicOrRule = rule ?? throw new ArgumentNullException("CalcBaseRule");
    }

    public override string RuleName => Id;

    public CalcLogicOrRule LogicOrRule
    {
        get => rule;
        set => rule = value;
    }

    /// <summary>
    /// 逻辑或判断
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    private bool EvaluateRules(Human human)
    {
        // Children are tried in list order, and every child after the first one that passes is
        // skipped.
        foreach (var item in LogicOrRule.Rules)
        {
            var checker = CreateRule(item, GetThreshold());
            if (checker.Evaluate(human))
                return true;
        }

        // Reached when no child passed, including when the list is empty.
        return false;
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

        var rule = LogicOrRule;
        if (rule == null)
            throw new NullReferenceException();

        if (!rule.Validate())
            return false;

        return EvaluateRules(human);
    }
}
