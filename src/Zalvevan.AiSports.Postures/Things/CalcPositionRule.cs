/*
 * Settings for where PositionKey lies relative to ReferenceKey. Position picks Above, Below, Left
 * or Right and defaults to Above; Scope is an optional range, and Relaxed is a matching flag.
 * Validate requires both keys and one of the four positions.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 判断关键点之间的位置
/// </summary>
public class CalcPositionRule : CalcBaseRule
{
    //参考点
    private string _referenceKey;
    //位置点
    private string _positionKey;
    //判断特征
    private string _position = PosePositions.Above;
    //相对范围，只在上下左右时生效
    private float? _scope;
    //相对范围是否需要判断全部，true：全部  false：任意
    private bool _relaxed;
    public CalcPositionRule() : base(RuleCalculator.RuleKeys.Position, "判断两个关键点的位置关系")
    {

    }
    /// <summary>
    /// 参考关键点
    /// </summary>
    public string ReferenceKey { get => _referenceKey; set => _referenceKey = value; }
    /// <summary>
    /// 位置关键点
    /// </summary>
    public string PositionKey { get => _positionKey; set => _positionKey = value; }
    /// <summary>
    /// 意向位置
    /// </summary>
    public string Position { get => _position; set => _position = value; }
    /// <summary>
    /// 意向范围
    /// </summary>
    public float? Scope { get => _scope; set => _scope = value; }
    /// <summary>
    /// 全部匹配,false：表示只要有一个点满足要求即可
    /// </summary>
    public bool Relaxed { get => _relaxed; set => _relaxed = value; }
    /// <summary>
    /// 检查参数
    /// </summary>
    /// <exception cref="NullReferenceException"></exception>
    /// <exception cref="Exception"></exception>
    public override bool Validate()
    {
        if (!base.Validate())
        {
            return false;
        }
        // Blank key names throw NullReferenceException. Scope and Relaxed are taken as given,
        // including a null Scope.
        if (string.IsNullOrWhiteSpace(ReferenceKey))
        {
            throw new NullReferenceException("ReferenceKey不能为空值");
        }
        if (string.IsNullOrWhiteSpace(PositionKey))
        {
            throw new NullReferenceException("PositionKey不能为空值");
        }
        //检查意向集合
        var targets = new[]
        {
            PosePositions.Above,
            PosePositions.Below,
            PosePositions.Left,
            PosePositions.Right
        };
        // The match is exact and case-sensitive, so a value that differs from a PosePositions
        // constant only in case is rejected with a plain Exception that names it.
        if (!targets.Contains(Position))
        {
            throw new Exception($"{Position}不是有效的意向位置，请输入正确的特征码");
        }
        return true;
    }
}
