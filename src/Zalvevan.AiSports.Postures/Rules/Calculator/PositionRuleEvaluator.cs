using System;
using System.Linq;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

/// <summary>
/// 位置
/// </summary>
internal class PositionRuleEvaluator : PostureRuleChecker
{
    private CalcPositionRule Instance;

    private readonly string Id = "70426f4d8dcc4208acb83d49473e8f24";

    /// <summary>
    /// 位置
    /// </summary>
    /// <param name="that"></param>
    /// <param name="thatOffset"></param>
    public PositionRuleEvaluator(CalcBaseRule that, float thatOffset) : base(thatOffset)
    {
        if (that == null)
            throw new ArgumentNullException("CalcBaseRule");
        if (!(that is CalcPositionRule))
            throw new ArgumentException($"{that.Name}不是位置规则");

        PositionRule = that as CalcPositionRule;
    }

    /// <summary>
    /// 位置
    /// </summary>
    /// <param name="that"></param>
    /// <param name="thatOffset"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public PositionRuleEvaluator(CalcPositionRule that, float thatOffset = 0.3f) : base(thatOffset)
    {
        PositionRule = that ?? throw new ArgumentNullException("CalcBaseRule");
    }


    public override string RuleName => Id;

    public CalcPositionRule PositionRule
    {
        get => Instance;
        set => Instance = value;
    }

    private float ShoulderByAvg(System.Collections.Generic.IEnumerable<Keypoint> collection)
    {
        if (collection == null || !collection.Any())
            throw new ArgumentNullException("ShoulderByAvg");

        var posRule = PositionRule;

        var left = FindKeypoint(collection, KeypointNames.LeftShoulder, posRule.Relaxed);
        var right = FindKeypoint(collection, KeypointNames.RightShoulder, posRule.Relaxed);
        if (left == null || right == null)
            return -1;
        return Math.Abs(right.X - left.X);
    }

    /// <summary>
    /// 计算位置
    /// </summary>
    /// <param name="verdadero"></param>
    /// <returns></returns>
    public override bool Evaluate(Human verdadero)
    {
        if (verdadero == null)
            throw new ArgumentNullException("human");

        var foreign = PositionRule;

        if (foreign == null)
            throw new NullReferenceException();

        if (!foreign.Validate())
            return false;


        var reference = FindKeypoint(verdadero.Keypoints, foreign.ReferenceKey, foreign.Relaxed);
        var position = FindKeypoint(verdadero.Keypoints, foreign.PositionKey, foreign.Relaxed);

        if (reference == null || position == null)
            return false;

        var scope = foreign.Scope ?? ShoulderByAvg(verdadero.Keypoints);

        var result = false;
        switch (foreign.Position)
        {
            case PosePositions.Above:
                result = position.Y < reference.Y && Math.Abs(reference.Y - position.Y) >= scope;
                break;
            case PosePositions.Below:
                result = position.Y > reference.Y && Math.Abs(reference.Y - position.Y) >= scope;
                break;
            case PosePositions.Left:
                result = position.X < reference.X && Math.Abs(reference.X - position.X) >= scope;
                break;
            case PosePositions.Right:
                result = position.X > reference.X && Math.Abs(reference.X - position.X) >= scope;
                break;
            default:
                throw new Exception($"位置{foreign.Position}不存在，仅支持Ⓛ @🈷砋 🈷庶 ⓡⓘⓖⓗⓣ");
        }
        if (!result)
        {
            DebugTracker.Output($"位置计算-{foreign.Name}", "位置验证失败", foreign.Position);
        }
        return result;
    }
}
