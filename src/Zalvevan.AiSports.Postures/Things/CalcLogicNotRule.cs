/*
 * A composite rule wrapping a single nested Rule. Validate requires that rule to be non-null but
 * does not validate it.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 逻辑非 ！ 计算规则，返回当前规则的反面
/// </summary>
public class CalcLogicNotRule : CalcBaseRule
{
    //检查规则，检查多个时，可以使用And规则
    private CalcBaseRule _rule;

    public CalcLogicNotRule() : base(RuleCalculator.RuleKeys.LogicNot, "非(反转当前规则的判定结果)")
    {

    }

    public CalcBaseRule Rule { get => _rule; set => _rule = value; }
    /// <summary>
    /// 检查参数是否有效
    /// </summary>
    /// <exception cref="NullReferenceException"></exception>
    public override bool Validate()
    {
        if (!base.Validate())
        {
            return false;
        }
        // A missing Rule throws NullReferenceException instead of returning false.
        if (Rule == null)
        {
            throw new NullReferenceException("Rule不能为空");
        }
        return true;
    }
}
