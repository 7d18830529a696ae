/*
 * Settings for an angle rule: the vertex keypoint AngleKey, the two arm keypoints SecondKey and
 * ThirdKey, a target Angle (default 90) and a tolerance Offset (default 10). Validate runs the
 * base checks first, then requires all three key names.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 计算角度的规则，获取指定关键点的夹角
/// </summary>
public class CalcAngleRule : CalcBaseRule
{
    //角度点
    private string _angleKey;
    //角度向量点1
    private string _secondKey;
    //角度向量点2
    private string _thirdKey;
    //目标角度
    private float _angle = 90f;
    //角度探箱
    private float _offset = 10f;

    /// <summary>
    /// Registers under RuleCalculator.RuleKeys.Angle with a fixed default Name, which the setter
    /// can replace.
    /// </summary>
    public CalcAngleRule() : base(RuleCalculator.RuleKeys.Angle, "计算关键点的夹角")
    {

    }

    /// <summary>
    /// 关键点名称
    /// </summary>
    public string AngleKey { get => _angleKey; set => _angleKey = value; }
    /// <summary>
    /// 向量坐标点1
    /// </summary>
    public string SecondKey { get => _secondKey; set => _secondKey = value; }
    /// <summary>
    /// 向量坐标点2
    /// </summary>
    public string ThirdKey { get => _thirdKey; set => _thirdKey = value; }
    /// <summary>
    /// 目标角度，夹角
    /// </summary>
    public float Angle { get => _angle; set => _angle = value; }
    /// <summary>
    /// 角度探箱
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
        // Blank key names throw NullReferenceException instead of returning false. Angle and
        // Offset get no range check here.
        if (string.IsNullOrWhiteSpace(AngleKey))
        {
            throw new NullReferenceException($"{nameof(AngleKey)}不能为空");
        }
        if (string.IsNullOrWhiteSpace(SecondKey))
        {
            throw new NullReferenceException($"{nameof(SecondKey)}不能为空");
        }
        if (string.IsNullOrWhiteSpace(ThirdKey))
        {
            throw new NullReferenceException($"{nameof(ThirdKey)}不能为空");
        }
        return true;
    }
}
