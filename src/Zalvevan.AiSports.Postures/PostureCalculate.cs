/*
 * Static factories that return a new instance of a posture component behind its interface.
 * CreatePointTracker passes the keypoint name and axle to a PeakTracker, and CreateCalculator
 * passes its threshold (default 0.3) to a RuleCalculator. The class keeps no state.
 */
using PostureRules;
using Zalvevan.AiSports.Postures.Abstractions;

namespace Zalvevan.AiSports.Postures;

/// <summary>
/// 坐标计算
/// 1.获取相似度：多个骨架信息的相似度
/// 2.人体移动路径：跟踪一个或多个关键点的移动路径和角度
/// </summary>
public sealed class PostureCalculate
{
    public static IHumanRotator CreateHumanRotator()
    {
        return new HumanRotator();
    }
    public static IPointTracker CreatePointTracker(string pointKey, short axle)
    {
        return new PeakTracker(pointKey, axle);
    }
    /// <summary>  
    /// 创建姿态计算器  
    /// </summary>  
    /// <param name="pointThreshold">关节点置信度阈值</param>  
    public static ICalculator CreateCalculator(float pointThreshold = 0.3f)
    {
        return new RuleCalculator(pointThreshold);
    }
    
    public static IPoseComparer CreatePoseComparer()
    {
        return new PoseComparer();
    }
    public static ISimilarityRenderer CreateSimilarityRenderer()
    {
        return new SimilarityImageRenderer();
    }
}
