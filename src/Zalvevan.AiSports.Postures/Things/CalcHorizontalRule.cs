/*
 * Settings for a horizontal relation between keypoints: LeftKey, an optional CenterKey and
 * RightKey, plus a tolerance Offset that defaults to 15.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 判断两点关系，水平，相交或相离
/// </summary>
public class CalcHorizontalRule : CalcBaseRule
{
    //左侧点
    private string _left;
    //中心点
    private string _center;
    //右侧点
    private string _right;
    //扰动值
    private float _offset = 15;
    public CalcHorizontalRule() : base(RuleCalculator.RuleKeys.Horizontal, "判断两点或三点关系")
    {

    }

    /// <summary>
    /// 左侧点
    /// </summary>
    public string LeftKey { get => _left; set => _left = value; }
    /// <summary>
    /// 中心点
    /// </summary>
    public string CenterKey { get => _center; set => _center = value; }
    /// <summary>
    /// 右侧点
    /// </summary>
    public string RightKey { get => _right; set => _right = value; }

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
        // Only LeftKey and RightKey are required, so the rule holds either two or three points. A
        // blank CenterKey passes, and Offset is not range-checked. Blank required keys throw
        // NullReferenceException.
        if (string.IsNullOrWhiteSpace(LeftKey))
        {
            throw new NullReferenceException($"{nameof(LeftKey)}不能为空");
        }
        if (string.IsNullOrWhiteSpace(RightKey))
        {
            throw new NullReferenceException($"{nameof(RightKey)}不能为空");
        }
        return true;
    }
}
