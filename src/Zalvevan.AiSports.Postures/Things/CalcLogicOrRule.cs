/*
 * A composite rule whose Rules list needs only one passing entry. Validate checks only the size of
 * the list and leaves the nested rules unchecked.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 逻辑或计算规则
/// 有一个为True就不为假
/// </summary>
public class CalcLogicOrRule : CalcBaseRule
{
    //检查规则
    private List<CalcBaseRule> _rules;

    public CalcLogicOrRule() : base(RuleCalculator.RuleKeys.LogicOr, "或(两个规则只要一个为True，结果就为True)")
    {

    }

    public List<CalcBaseRule> Rules { get => _rules; set => _rules = value; }
    /// <summary>
    /// 检查参数是否有效
    /// </summary>
    /// <exception cref="Exception"></exception>
    public override bool Validate()
    {
        if (!base.Validate())
        {
            return false;
        }
        // Null, empty and single-item lists all throw, so two or more rules are needed even though
        // one true result decides.
        if (Rules == null || !Rules.Any())
        {
            throw new Exception($"请至少指定 上规则 和 下规则 才能正确判断");
        }
        if (Rules.Count < 2)
        {
            throw new Exception($"请至少指定 上规则 和 下规则 才能正确判断");
        }
        return true;
    }
}
