/*
 * Settings for a camera-side rule. Position names the expected side and defaults to
 * CameraView.Front. Validate requires Position to be one of the four CameraView constants.
 */
using Newtonsoft.Json;
using PostureRules;

namespace Zalvevan.AiSports.Postures.Things;

/// <summary>
/// 判断摄像头拍摄角度
/// 参照：画面的左右关系
/// 脸相反：摄像头拍摄的是人的背面
/// 脸相同：摄像头拍摄的是人的正面
/// </summary>
public class CalcCameraViewRule : CalcBaseRule
{
    /// <summary>
    /// 摄像头位置
    /// </summary>
    public string Position { get => _position; set => _position = value; }
    private string _position = CameraView.Front;

    public CalcCameraViewRule() : base(RuleCalculator.RuleKeys.CameraView, "判断摄像头拍摄角度")
    {

    }

    /// <summary>
    /// 检查参数
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="IndexOutOfRangeException"></exception>
    public override bool Validate()
    {
        if (!base.Validate())
        {
            return false;
        }
        // A blank Position throws ArgumentNullException. Any other value must exactly match Front,
        // Back, Left or Right (case-sensitive) or IndexOutOfRangeException is thrown.
        if (string.IsNullOrWhiteSpace(Position))
        {
            throw new ArgumentNullException($"{nameof(Position)}不能为空值");
        }
        //获取支持列表
        var values = new[]
        {
            CameraView.Front,
            CameraView.Back,
            CameraView.Left,
            CameraView.Right
        };
        //检查支持列表中是否包含
        if (!values.Contains(Position))
        {
            throw new IndexOutOfRangeException($"{nameof(Position)}不在支持列表中");
        }
        return true;
    }
}
