using SixLabors.ImageSharp;
using Zalvevan.AiSports.Inferences.Implement;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Sports;

/// <summary>
/// 短距跑
/// </summary>
public class SportShortRunning : SportBase
{
    #region 字段

    /// <summary>
    /// 运动标识
    /// </summary>
    internal const string ShortRunningCode = "short-running";

    /// <summary>
    /// 运动名称
    /// </summary>
    internal const string ShortRunningLabel = "短距跑";

    /// <summary>
    /// 用时时间点
    /// </summary>
    private DateTime? _time;

    #endregion

    #region 构造

    /// <inheritdoc />
    /// 这是一个默认构造函数
    public SportShortRunning(float? pointThreshold = null) : base(pointThreshold)
    {
        Key = ShortRunningCode;
        Name = ShortRunningLabel;
        TickMode = TickMode.Time;
        View = CameraViews.Side;
        Equipment = false;
        MeasureApparatusKey = Constants.StrApparatusSideLine;
    }

    #endregion

    #region 属性和方法

    /// <summary>
    /// 处理停止
    /// </summary>
    private void HandleStop()
    {
        Stop();
        var elapsed = DateTime.Now - _time!.Value;
        var total = (int)elapsed.TotalMilliseconds;
        _time = null;

        Times = total;
        OnTicked?.Invoke(0, total);
    }

    /// <inheritdoc />
    public override void Pushing(Human? human)
    {
        if (IsCounting == false) return;
        if (MeasureApparatus == null) throw new Exception($"请先设置辅助测量装置");
        if (MeasureApparatus.Key != MeasureApparatusKey) throw new Exception($"辅助测量装置类型错误");
        if (MeasureApparatus.IsCalibrated == false) throw new Exception($"辅助测量设备未校准");

        if (human == null && _time.HasValue)
        {
            HandleStop();
            return;
        }
        if (human == null) return;

        var pointLeft = human.Keypoints.FirstOrDefault(keypoint => keypoint.Name == Constants.StrKeyLeftAnkle)!;
        var pointRight = human.Keypoints.FirstOrDefault(keypoint => keypoint.Name == Constants.StrKeyRightAnkle)!;

        var targetLeft = new PointF(pointLeft.X, pointLeft.Y);
        var targetRight = new PointF(pointRight.X, pointRight.Y);
        var mask = (MeasureApparatus as ApparatusRectangle)!.Apparatuses[0].MaskLayer;

        if (_time.HasValue == false)
        {
            if (mask.IsInside(targetLeft) && mask.IsInside(targetRight))
            {
                _time = DateTime.Now;
            }
            return;
        }

        if (mask.IsInside(targetLeft) || mask.IsInside(targetRight)) return;

        HandleStop();
    }

    /// <inheritdoc />
    public override string GetFormatTimes()
    {
        var second = Times / 1000;
        var millisecond = Times % 1000;
        return $"{second} 秒 {millisecond} 毫秒";
    }

    #endregion
}
