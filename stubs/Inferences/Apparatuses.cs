// Stand-in for the inference engine's measuring apparatuses (Zalvevan.AiSports.Inferences.Abstractions and
// .Implement), which are not part of this source: built from calibration boxes plus a real length in cm,
// Measuring converts an image point to cm from the apparatus' zero line.
using SixLabors.ImageSharp;
using Zalvevan.AiSports.Inferences.Things;

namespace Zalvevan.AiSports.Inferences.Abstractions
{
    /// <summary>
    /// 辅助测量装置
    /// </summary>
    public interface IMeasureApparatus
    {
        string Key { get; }
        bool IsCalibrated { get; }
        List<BoundingBox> Apparatuses { get; }
    }
}

namespace Zalvevan.AiSports.Inferences.Implement
{
    using Zalvevan.AiSports.Inferences.Abstractions;

    /// <summary>
    /// 测量装置基类：scale 为标定框，length 为其真实长度（厘米）
    /// </summary>
    public abstract class ApparatusBase(string key, BoundingBox scale, float length, params BoundingBox[] apparatuses) : IMeasureApparatus
    {
        public string Key { get; } = key;
        public bool IsCalibrated => scale != null && scale.Width > 0 && length > 0;
        public List<BoundingBox> Apparatuses { get; } = [.. apparatuses];

        /// <summary>
        /// 零线横坐标
        /// </summary>
        protected abstract float ZeroX { get; }

        /// <summary>
        /// 测量方向，true：零线在左，向右增长
        /// </summary>
        public abstract bool Direction { get; }

        /// <summary>
        /// 图像坐标点到零线的真实距离（厘米）
        /// </summary>
        public float Measuring(Point point)
        {
            var pixels = Direction ? point.X - ZeroX : ZeroX - point.X;
            return pixels * length / scale.Width;
        }
    }

    /// <summary>
    /// 矩形测量区：一个框，零线在其一端
    /// </summary>
    public class ApparatusRectangle(string key, BoundingBox box, float length, bool direction = true)
        : ApparatusBase(key, box, length, box)
    {
        protected override float ZeroX => direction ? Apparatuses[0].X : Apparatuses[0].RightX;
        public override bool Direction => direction;
    }

    /// <summary>
    /// 立定跳远：起跳区与落地垫，零线是起跳区靠垫子的一边
    /// </summary>
    public class ApparatusLongJumpDelineation(string key, BoundingBox takeoff, BoundingBox mat, float matLength)
        : ApparatusBase(key, mat, matLength, takeoff, mat)
    {
        public override bool Direction => Apparatuses[1].X >= Apparatuses[0].X;
        protected override float ZeroX => Direction ? Apparatuses[0].RightX : Apparatuses[0].X;
    }

    /// <summary>
    /// 坐位体前屈：刻度尺与挡板，零线是刻度尺起点
    /// </summary>
    public class ApparatusSitMeasure(string key, BoundingBox bottom, BoundingBox baffle, float length)
        : ApparatusBase(key, bottom, length, bottom, baffle)
    {
        public override bool Direction => Apparatuses[0].MaskLayer.MinX < Apparatuses[1].MaskLayer.MaxX;
        protected override float ZeroX => Direction ? Apparatuses[0].X : Apparatuses[0].RightX;
    }
}
