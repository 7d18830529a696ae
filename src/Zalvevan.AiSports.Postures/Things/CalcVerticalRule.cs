/*
 * Settings for a vertical relation between UpperKey, an optional CenterKey and LowerKey, with a
 * tolerance Offset that defaults to 15.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 判断三个点的垂直关系
/// 垂直，相交或相离
/// </summary>
public class CalcVerticalRule : CalcBaseRule
{
    //顶部点
    private string _upperKey;
    //中心点
    private string _centerKey;
    //底部点
    private string _lowerKey;
    //扰动值
    private float _offset = 15;

    /// <summary>
    /// Registers under RuleCalculator.RuleKeys.Vertical. The Name set here can be replaced through
    /// the setter.
    /// </summary>
    public CalcVerticalRule() : base(RuleCalculator.RuleKeys.Vertical, "判断脚步移动方向")
    {

    }
    /// <summary>
    /// 顶部点
    /// </summary>
    public string UpperKey { get => _upperKey; set => _upperKey = value; }
    /// <summary>
    /// 中心点
    /// </summary>
    public string CenterKey { get => _centerKey; set => _centerKey = value; }
    /// <summary>
    /// 底部点
    /// </summary>
    public string LowerKey { get => _lowerKey; set => _lowerKey = value; }
    /// <summary>
    /// 扰动值
    /// </summary>
    public float Offset { get => _offset; set => _offset = value; }
    /// <summary>
    /// 检查参数
    /// </summary>
    /// <exception cref="NullReferenceException"></exception>
    public override bool Validate()
    {
        if (!base.Validate())
        {
            return false;
        }
        // Only UpperKey and LowerKey are required; a blank CenterKey passes, so the rule holds two
        // or three points. Blank required keys throw NullReferenceException, and Offset is not
        // checked.
        if (string.IsNullOrWhiteSpace(UpperKey))
        {
            throw new NullReferenceException($"{nameof(UpperKey)}不能为空");
        }
        if (string.IsNullOrWhiteSpace(LowerKey))
        {
            throw new NullReferenceException($"{nameof(LowerKey)}不能为空");
        }
        return true;
    }
}
