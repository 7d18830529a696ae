/*
 * Settings for a skeleton-completeness rule: an optional FlatRange Range and a Relaxed flag, both
 * unset by default. There is no Validate override, so only the base checks apply.
 */
using Zalvevan.AiSports.Inferences.Things;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;
using Newtonsoft.Json;
/// <summary>
/// 检查是否是完成姿态
/// </summary>
public class CalcWholeRule : CalcBaseRule
{
    private FlatRange? _range;
    private bool _relaxed;
    public CalcWholeRule() : base(RuleCalculator.RuleKeys.Whole, "判断骨架是否完整")
    {

    }

    public FlatRange? Range { get => _range; set => _range = value; }

    public bool Relaxed { get => _relaxed; set => _relaxed = value; }
}
