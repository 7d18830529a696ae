using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Abstractions;


/// <summary>
/// Comparing gives the full PoseSimilarity, while IsSimilar reduces the comparison to a yes/no
/// against a caller-given critical value.
/// </summary>
public interface IPoseComparer
{
    /// <summary>
    ///     姿势对比
    /// </summary>
    /// <param name="standard">已检测的标准人体姿态</param>
    /// <param name="test">待测试人体姿态</param>
    /// <param name="side">传入投影面可明确对比参与对比的关键点，这在低可见情况下时尤为重要</param>
    PoseSimilarity Comparing(Human standard, Human test, CameraViews? side = null);

    /// <summary>
    ///     姿势是否相似
    /// </summary>
    /// <param name="standard">已检测的标准人体姿态</param>
    /// <param name="test">待测试人体姿态</param>
    /// <param name="critical">临界相似值</param>
    /// <param name="side">传入投影面可明确对比参与对比的关键点，这在低可见情况下时尤为重要</param>
    bool IsSimilar(Human standard, Human test, float critical, CameraViews? side = null);
}
