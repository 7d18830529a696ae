/*
 * Settings for a collision rule: a target point (CollideX, CollideY), a radius Scope and the
 * keypoint names in Points. Validate requires at least one name, and two when the target point is
 * not fully given.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 检查是否碰撞
/// </summary>
public class CalcCollideRule : CalcBaseRule
{
    //碰撞位置X
    private float? _collideX;
    //碰撞位置Y
    private float? _collideY;
    //碰撞范围半径
    private float? _scope;
    //骨架关键点特征名称
    private string[] _points;

    public CalcCollideRule() : base(RuleCalculator.RuleKeys.Collide, "检查是否碰撞")
    {

    }

    /// <summary>
    /// 碰撞位置X
    /// </summary>
    public float? CollideX { get => _collideX; set => _collideX = value; }
    /// <summary>
    /// 碰撞位置Y
    /// </summary>
    public float? CollideY { get => _collideY; set => _collideY = value; }
    /// <summary>
    /// 碰撞范围半径
    /// </summary>
    public float? Scope { get => _scope; set => _scope = value; }
    /// <summary>
    /// 人体关键点名称数组，使用关节点中心
    /// </summary>
    public string[] Points { get => _points; set => _points = value; }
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
        if (Points == null || !Points.Any())
        {
            throw new NullReferenceException($"{nameof(Points)}不能为空");
        }
        // If either coordinate is null, the target counts as absent and Points needs two or more
        // names. With both coordinates set, one name is enough. Scope is never checked.
        if (!CollideX.HasValue || !CollideY.HasValue)
        {
            if (Points.Length < 2)
            {
                throw new Exception($"{nameof(Points)}数量不足 该配置情况下，至少要指定两个坐标点");
            }
        }
        return true;
    }
}
