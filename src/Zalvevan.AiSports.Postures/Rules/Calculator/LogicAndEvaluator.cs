/*
 * Combines child rules with logical AND. Each entry of LogicAndRule.Rules is turned into a checker
 * through CreateRule with this checker's threshold, and the checkers are evaluated in list order.
 * The first child that fails stops the loop and logs its name. An empty rule list passes, provided
 * the rule itself validates.
 */
using System;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

/// <summary>
/// 逻辑与
/// </summary>
internal class LogicAndEvaluator : PostureRuleChecker
{
    private CalcLogicAndRule rule;

    private readonly string Id = "02d02dadeae1461cb0717b48b37af290";

    /// <summary>
    /// 逻辑与
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public LogicAndEvaluator(CalcBaseRule rule, float threshold) : base(threshold)
    {
        if (rule == null)
            throw new ArgumentNullException("CalcBaseRule");
        if (!(rule is CalcLogicAndRule))
            throw new ArgumentException($"{rule.Name}不是与的逻辑规则");

        LogicAndRule = rule as CalcLogicAndRule;
    }

    /// <summary>
    /// 逻辑与
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="threshold"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public LogicAndEvaluator(CalcLogicAndRule rule, float threshold = 0.3f) : base(threshold)
    {
        LogicAndRule = rule ?? throw new ArgumentNullException("CalcBaseRule");
    }

    public override string RuleName => Id;

    public CalcLogicAndRule LogicAndRule
    {
        get => rule;
        set => rule = value;
    }

    /// <summary>
    /// 逻辑与条件之一不满足则不通过
    /// </summary>
    /// <param name="human"></param>
    /// <returns></returns>
    private bool EvaluateRules(Human human)
    {
        // A fresh checker is built for each child on every call; nothing is kept between
        // evaluations.
        foreach (var item in LogicAndRule.Rules)
        {
            var checker = CreateRule(item, GetThreshold());
            if (!checker.Evaluate(human))
            {
                // The log names only the failing child; children after it are not evaluated.
                DebugTracker.Output($"与的逻辑规则", $"{item.Name}验证不通过，认为与的逻辑规则验证不通过");
                return false;
            }
        }
        return true;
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

        var rule = LogicAndRule;
        if (rule == null)
            throw new NullReferenceException();

        // When validation fails the result is false and no child is evaluated.
        if (!rule.Validate())
            return false;

        return EvaluateRules(human);
    }
}
