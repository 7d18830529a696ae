using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures.Things;

namespace Zalvevan.AiSports.Postures.Abstractions;

public interface ISimilarityRenderer
{
    /// <summary>
    ///     姿势相似度差并渲染图片
    /// </summary>
    /// <param name="standardImage">标准姿势影像源地址</param>
    /// <param name="standardHuman">标准姿势人体姿态数据</param>
    /// <param name="sampleImage">待测姿势影像源地址</param>
    /// <param name="sampleHuman">待测姿势人体姿态数据</param>
    /// <param name="similarityResult">对比结果</param>
    MemoryStream Drawing(string standardImage, Human standardHuman, string sampleImage, Human sampleHuman,
        PoseSimilarity similarityResult);
}
