/*
 * Settings for an upright-body rule with only a tolerance Offset (default 15). It adds no
 * validation beyond the base checks of key and name.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 人是否竖立
/// 竖立：对比肩颈、颈胯、胯膝、膝踝，距离越近，就越趋向于竖立，否则趋向于站立
/// </summary>
public class CalcStandRule : CalcBaseRule
{
    //扰动值
    private float _offset = 15f;
    public CalcStandRule() : base(RuleCalculator.RuleKeys.Stand, "判断人体是否直立")
    {

    }
    /// <summary>
    /// 扰动值
    /// </summary>
    public float Offset { get => _offset; set => _offset = value; }
}
