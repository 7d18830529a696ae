using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 人是否横着
/// 横着：对比左右肩，左右胯，判断是否横放
/// </summary>
public class CalcLieRule : CalcBaseRule
{
    //扰动值
    private float _offset = 15f;
    /// <summary>
    /// No Validate override, so only Calc and Name are checked. Offset defaults to 15.
    /// </summary>
    public CalcLieRule() : base(RuleCalculator.RuleKeys.Lie, "判断人体是否横躺")
    {

    }
    /// <summary>
    /// 扰动值
    /// </summary>
    public float Offset { get => _offset; set => _offset = value; }
}
