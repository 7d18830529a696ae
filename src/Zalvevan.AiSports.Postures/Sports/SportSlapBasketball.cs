using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Sports;

/// <summary>
/// 篮球拍球
/// </summary>
public class SportSlapBasketball : SportBase
{
    #region 字段

    /// <summary>
    /// 运动标识
    /// </summary>
    internal const string SlapBasketballCode = "slap-basketball";

    /// <summary>
    /// 运动名称
    /// </summary>
    internal const string SlapBasketballLabel = "篮球拍球";

    /// <summary>
    /// 拍球状态
    /// </summary>
    private byte _statePrev;

    /// <summary>
    /// 判定组件
    /// </summary>
    private readonly TrendTracker _falling;

    #endregion

    #region 构造

    /// <inheritdoc />
    /// 这是一个默认构造函数
    public SportSlapBasketball(float? pointThreshold = null) : base(pointThreshold)
    {
        Key = SlapBasketballCode;
        Name = SlapBasketballLabel;
        TickMode = TickMode.Count;
        View = null;
        Equipment = true;
        
        _falling = new TrendTracker(720f);
        _falling.OffsetCoefficient = 0.015f;
    }

    #endregion

    #region 属性和方法

    /// <summary>
    /// 判定节点是否接触目标顶部
    /// 这里以顶边上下各五分之一高度的区域作为衡量标准
    /// </summary>
    private bool IsFalling(Keypoint point, IEnumerable<BoundingBox> thingBoxes)
    {
        foreach (var thing in thingBoxes)
        {
            var boundLeft = thing.X;
            var boundTop = thing.Y;
            var boundRight = thing.RightX;
            var boundHeight = thing.Height * 0.2f;
            var boundLower = boundTop + boundHeight;
            boundTop -= boundHeight;

            var flagLeftRight = point.X >= boundLeft && point.X <= boundRight;
            var flagTopBottom = point.Y >= boundTop && point.Y <= boundLower;

            if (flagLeftRight && flagTopBottom) return true;
        }
        return false;
    }

    /// <inheritdoc />
    public override void Pushing(Human? human, IEnumerable<BoundingBox> thingBoxes)
    {
        if (IsCounting == false) return;

        if (human == null || thingBoxes == null) return;
        var things = thingBoxes.Where(thing => thing.Label.Name == Constants.StrKeyBasketball);
        if (things.Any() == false) return;

        if (_statePrev != 2)
        {
            var pointLeft = human.Keypoints.FirstOrDefault(keypoint => keypoint.Name == Constants.StrKeyLeftWrist)!;
            var pointRight = human.Keypoints.FirstOrDefault(keypoint => keypoint.Name == Constants.StrKeyRightWrist)!;
            _falling.Track(things.First().Y);

            if (IsFalling(pointLeft, things) || IsFalling(pointRight, things))
            {
                _statePrev = 2;
                CountTimes();
                EmitTick(1);
                return;
            }
        }

        if (_statePrev != 2) return;

        var trend = _falling.Track(things.First().Y);
        if (trend == null) return;

        if (trend!.Value.Trend == ChangeTrend.FailingToRising)
        {
            _statePrev = 1;
        }
    }

    #endregion
}
