/*
 * A composite rule whose Rules list is meant to pass in full. Validate checks only the size of the
 * list and leaves the nested rules unchecked.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 逻辑与、和、且 所有规则均通过
/// </summary>
public class CalcLogicAndRule : CalcBaseRule
{
    //检查规则
    private List<CalcBaseRule> _rules;
    
    public CalcLogicAndRule() : base(RuleCalculator.RuleKeys.LogicAnd, "且(两个规则均为True才算成功)")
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
        // A null, empty or single-item list throws the same exception, so at least two nested
        // rules are needed.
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
