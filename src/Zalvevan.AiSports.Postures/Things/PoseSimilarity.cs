/*
 * Holds the result of comparing a pose: an overall Score plus a list of scored parts, each with a
 * Key and a display Summary. IsPartSimilar looks up one part by key and tests its score against a
 * threshold.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zalvevan.AiSports.Postures.Things
{
    /// <summary>
    /// 姿势相似度计算结果
    /// </summary>
    public class PoseSimilarity
    {
        /// <summary>
        /// 整体相似度
        /// </summary>
        private float score;
        /// <summary>
        /// 相似度明细
        /// </summary>
        private List<PoseSimilarityPartItem> parts;

        /// <summary>
        /// 整体相似度
        /// </summary>
        public float Score
        {
            get
            {
                return score;
            }
            set
            {
                score = value;
            }
        }

        /// <summary>
        /// 相似度明细
        /// </summary>
        public List<PoseSimilarityPartItem> Parts
        {
            get
            {
                return parts;
            }
            set
            {
                parts = value;
            }
        }

        /// <summary>
        /// 判断某一具体分项是否相似（相似度大于等于门槛值）
        /// </summary>
        public bool IsPartSimilar(string partKey, float critical = 0.8f)
        {
            // Matching is exact and case-sensitive. When keys repeat, only the first matching part
            // is checked.
            var item = Parts.FirstOrDefault(x => x.Key == partKey);
            if (item == null)
            {
                // A missing part counts as not similar rather than as an error.
                return false;
            }
            else
            {
                // The threshold is inclusive: a part scoring 0.8 passes the default 0.8, while
                // 0.79 fails.
                return item.Score >= critical;
            }
        }
    }

    /// <summary>
    /// 相似度明细单项
    /// </summary>
    public class PoseSimilarityPartItem
    {
        /// <summary>
        /// 项目Key
        /// </summary>
        private string key;
        /// <summary>
        /// 项目相似度
        /// </summary>
        private float score;
        /// <summary>
        /// 项目的简介显示内容，如"90°5"
        /// </summary>
        private string summary;

        /// <summary>
        /// 项目Key
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        /// <summary>
        /// 项目相似度
        /// </summary>
        public float Score
        {
            get
            {
                return score;
            }
            set
            {
                score = value;
            }
        }

        /// <summary>
        /// 项目的简介显示内容，如"90°5"
        /// </summary>
        public string Summary
        {
            get
            {
                return summary;
            }
            set
            {
                summary = value;
            }
        }
    }
}
