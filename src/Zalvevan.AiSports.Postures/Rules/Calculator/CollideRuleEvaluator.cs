using System;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules;

/// <summary>
/// 碰撞计算
/// </summary>
internal class CollideRuleEvaluator : PostureRuleChecker
{
    private CalcCollideRule Instance;

    private readonly string Id = "bef3a2aaa41a4d3099177c2ab4bf7e1d";

    /// <summary>
    /// 碰撞计算
    /// </summary>
    /// <param name="that"></param>
    /// <param name="thatOffset"></param>
    public CollideRuleEvaluator(CalcBaseRule that, float thatOffset) : base(thatOffset)
    {
        if (that == null)
            throw new ArgumentNullException("CalcBaseRule");
        if (!(that is CalcCollideRule))
            throw new ArgumentException($"{that.Name}不是碰撞规则");

        CollideRule = that as CalcCollideRule;
    }

    /// <summary>
    /// 碰撞计算
    /// </summary>
    /// <param name="that"></param>
    /// <param name="thatOffset"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public CollideRuleEvaluator(CalcCollideRule that, float thatOffset = 0.3f) : base(thatOffset)
    {
        CollideRule = that ?? throw new ArgumentNullException("CalcBaseRule");
    }


    public override string RuleName => Id;

    public CalcCollideRule CollideRule
    {
        get => Instance;
        set => Instance = value;
    }

    /// <summary>
    /// 获取人体平均宽度
    /// </summary>
    /// <param name="any"></param>
    /// <returns></returns>
    private float ShoulderByAvg(Human any)
    {
        if (any == null)
            return -1;
        var left = FindKeypoint(any.Keypoints, KeypointNames.LeftShoulder, false);
        var right = FindKeypoint(any.Keypoints, KeypointNames.RightShoulder, false);
        if (left == null || right == null)
            return -1;
        return Math.Abs(right.X - left.X) / 2;
    }

    /// <summary>
    /// 判断是否碰撞
    /// </summary>
    /// <param name="my"></param>
    /// <param name="single"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    private bool Contains(Human my, string single, float x, float y)
    {
        var i = CollideRule.Scope ?? ShoulderByAvg(my);
        var part = FindKeypoint(my.Keypoints, single, false);
        if (part == null)
            return false;

        var px = part.X;
        // [x - i, x + i)
        if (px < x - i || px >= x + i)
            return false;

        var py = part.Y;
        // [y - i, y + i)
        if (py < y - i || py >= y + i)
            return false;

        return true;
    }

    public override bool Evaluate(Human verdadero)
    {
        if (verdadero == null)
            throw new ArgumentNullException("human");

        var foreign = CollideRule;
        if (foreign == null)
            throw new NullReferenceException();

        if (!foreign.Validate())
            return false;

        float tempX = foreign.CollideX ?? -1;
        float tempY = foreign.CollideY ?? -1;

        if (foreign.CollideX == null || foreign.CollideY == null)
        {
            var base0 = FindKeypoint(verdadero, foreign.Points[0], false);
            if (base0 == null)
            {
                DebugTracker.Output($"碰撞计算-{foreign.Name}", "没有基础轴", foreign.Points[0]);
                return false;
            }

            tempX = base0.X;
            tempY = base0.Y;
        }

        foreach (var item in foreign.Points)
        {
            if (!Contains(verdadero, item, tempX, tempY))
            {
                DebugTracker.Output($"碰撞计算-{foreign.Name}", "碰撞失败", item);
                return false;
            }
        }

        return true;
    }
}
