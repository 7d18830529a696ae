/*
 * Builds a PNG that shows a standard picture and a sample picture side by side, with the pose
 * similarity scores written underneath. Drawing checks its arguments and files, then sizes a
 * canvas from both humans' widths and heights plus room for one text line per part. It draws both
 * pictures and calls DrawParts to write the overall score and each part score below the taller
 * figure. DrawConnections draws a line from each standard keypoint to its match in the sample half
 * and labels it with an angle value. The font family is loaded once in the static constructor and
 * shared by all drawing.
 */
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Drawing.Processing;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

using Yunzhi.Common;
using Zalvevan.AiSports.Common;
using Zalvevan.AiSports.Inferences.Things;
using Zalvevan.AiSports.Postures;
using Zalvevan.AiSports.Postures.Abstractions;
using Zalvevan.AiSports.Postures.Things;

namespace PostureRules
{
    /// <summary>
    /// 提供相似度结果呈现工具。
    /// </summary>
    internal class SimilarityImageRenderer : ISimilarityRenderer
    {
        /// <summary>
        /// Runs the license check, then loads the font bytes from Fonts.GetFontBuffer into a
        /// collection and keeps its first family; the memory stream is disposed when the
        /// constructor ends.
        /// </summary>
        static SimilarityImageRenderer()
        {
            LicenseValidator.Validate();
            FontCollection fontCollection = new();
            using MemoryStream fontStream = new(Fonts.GetFontBuffer());
            fontCollection.Add(fontStream);
            SimilarityImageRenderer.MiSansFont = fontCollection.Families.FirstOrDefault();
        }

        /// <summary>
        /// 字体。
        /// </summary>
        private static readonly FontFamily MiSansFont;

        /// <summary>
        /// 绘制相似结果文本。
        /// </summary>
        /// <param name="image">图像处理上下文。</param>
        /// <param name="similarityResult">相似性结果。</param>
        /// <param name="minTextLocY">最小的Y坐标值。</param>
        private void DrawParts(IImageProcessingContext image, PoseSimilarity similarityResult, float minTextLocY)
        {
            // Text starts 12 px from the left and 12 px below minTextLocY, and each following line
            // is 24 px lower; minTextLocY 480 puts the overall line at 492, the first part at 516
            // and the second at 540.
            var innerPaddingLeft = 12;
            var innerPaddingTop = 12;
            // 文字颜色
            var fontColor = Color.Black;
            //数字颜色
            var numberColor = Color.Green;

            var minLocY = minTextLocY + innerPaddingTop;
            var score = similarityResult.Score;
            var font = new Font(SimilarityImageRenderer.MiSansFont, 17, FontStyle.Bold);
            var textLoc = new PointF(innerPaddingLeft, minLocY);
            var textOptions = new RichTextOptions(font)
            {
                Origin = textLoc,
                WrappingLength = -1,
                LineSpacing = 1f,
            };

            //总评分
            var text = "总体相似度";
            // The label is measured first so that its number can be placed 14 px to the right of
            // the measured width.
            var drawingSize = TextMeasurer.MeasureBounds(text, textOptions);
            image.DrawText(text, font, fontColor, textLoc);

            // Scores are written with default ToString formatting, without rounding.
            text = score.ToString();
            image.DrawText(text, font, numberColor, new PointF(innerPaddingLeft + drawingSize.Width + 14, minLocY));

            // 各项内容
            minLocY += 24;
            // Parts must not be null; one line is drawn per part, in list order.
            foreach (var part in similarityResult.Parts!)
            {
                textLoc.Y = minLocY;

                // 项目名称
                text = part.Summary + "相似度";
                drawingSize = TextMeasurer.MeasureSize(text, textOptions);
                image.DrawText(text, font, fontColor, textLoc);

                // 评分
                image.DrawText(part.Score.ToString()!, font, Color.Blue, new PointF(innerPaddingLeft + drawingSize.Width + 14, minLocY));

                minLocY += 24;
            }
        }

        /// <summary>
        /// 绘制关键点之间的连线及角度值。
        /// </summary>
        /// <param name="image">图像处理上下文。</param>
        /// <param name="standard">标准姿态模型。</param>
        /// <param name="test">样本姿态模型。</param>
        /// <param name="angles">各关键点的角度值。</param>
        private void DrawConnections(IImageProcessingContext image, Human standard, Human test, IDictionary<string, double> angles)
        {
            var font = new Font(SimilarityImageRenderer.MiSansFont, 12);
         
            // For each standard keypoint, the test keypoint with the same name is looked up and
            // its X is shifted by standard.Width so that it lands in the right-hand picture.
            foreach (var point in standard.Keypoints)
            {
                var standardLoc = new PointF(point.X, point.Y);
                var matchedPoint = test.Keypoints.FirstOrDefault(x => x.Name == point.Name);
                var matchedLoc = new PointF(matchedPoint.X + standard.Width, matchedPoint.Y);

                // Names starting with Left get one color, all others a second, and the nose a
                // third, so the two sides of the body can be told apart.
                var color = matchedPoint.Name.StartsWith("Left") ? Rgba32.ParseHex("ff0000") : Rgba32.ParseHex("0000ff");
                if (matchedPoint.Name == KeypointName.NOSE) color = Rgba32.ParseHex("BF0040");


                // 画关键点之间的连线
                image.DrawPolygon(color, 1, standardLoc, matchedLoc);

                // 文字旋转方向，需要与连线方向保持一致
                var calcPointX = (matchedLoc.X + standardLoc.X) / 2;
                var calcPointY = (matchedLoc.Y + standardLoc.Y) / 2;
                var centerPoint = new PointF(calcPointX, calcPointY);
                // The label is rotated about the line's midpoint by the angle of the half-vector
                // toward the sample point, which points the same way as the whole line; standard
                // (10,20) and matched (110,20) give midpoint (60,20) and angle 0.
                calcPointX = matchedLoc.X - centerPoint.X;
                calcPointY = matchedLoc.Y - centerPoint.Y;
                var angle = Math.Atan2(calcPointY, calcPointX);


                // A keypoint with no entry in angles is labelled with the fallback -1.
                var angleValue = angles.GetOrDefault(point.Name, -1.0);
                var options = new DrawingOptions()
                {
                    Transform = Matrix3x2Extensions.CreateRotation((float)angle, centerPoint)
                };
                image.DrawText(options, angleValue.ToString(), font, color, centerPoint);
            }
        }

        /// <summary>
        /// 绘制比较结果图像。
        /// </summary>
        /// <param name="standardImage">标准图像文件路径。</param>
        /// <param name="standardHuman">标准的人体模型。</param>
        /// <param name="sampleImage">样本图像。</param>
        /// <param name="sampleHuman">样本姿态模型。</param>
        /// <param name="similarityResult">相似性结果。</param>
        /// <returns>图像数据流。</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public MemoryStream Drawing(string standardImage, Human standardHuman, string sampleImage, Human sampleHuman, PoseSimilarity similarityResult)
        {
            // Every argument is required, and both image paths must exist on disk before any
            // drawing starts.
            if (string.IsNullOrWhiteSpace(standardImage))
                throw new ArgumentNullException(nameof(standardImage));
            if (standardHuman == null)
                throw new ArgumentNullException(nameof(standardHuman));
            if (string.IsNullOrWhiteSpace(sampleImage))
                throw new ArgumentNullException(nameof(sampleImage));
            if (sampleHuman == null)
                throw new ArgumentNullException(nameof(sampleHuman));
            if (similarityResult == null)
                throw new ArgumentNullException(nameof(similarityResult));
            if (!File.Exists(standardImage))
                throw new FileNotFoundException("指定的标准图像文件不存在。");
            if (!File.Exists(sampleImage))
                throw new FileNotFoundException("指定的样本图像文件不存在。");

            // Canvas width is the sum of both humans' widths. Height is the taller human, rounded,
            // plus 28 px for each part and for the overall line, plus 12; heights 480 and 500.4
            // with six parts give 500 + 7 * 28 + 12 = 708.
            var width = standardHuman.Width + sampleHuman.Width;

            int maxLocY = int.Max((int)Math.Round(standardHuman.Height, 0), (int)Math.Round(sampleHuman.Height, 0));
            var height = maxLocY + ((similarityResult.Parts!.Count + 1) * 28) + 12;

            using var image = new Image<Rgba32>((int)width, height);
            image.Mutate(x =>
            {
                // 绘制为白底图像
                x.BackgroundColor(Color.White);

                // 绘制图像
                var standardPicture = SixLabors.ImageSharp.Image.Load(standardImage);
                // The standard picture is drawn at the origin and the sample picture to its right,
                // offset by the standard picture's width; both are drawn at their own pixel size
                // and not scaled to the human widths.
                x.DrawImage(standardPicture, 1f);
                standardPicture.Dispose();

                var sampleOffset = new Point(standardPicture.Width, 0);
                var samplePicture = SixLabors.ImageSharp.Image.Load(sampleImage);
                x.DrawImage(samplePicture, sampleOffset, 1f);
                samplePicture.Dispose();

                // ~ 绘制各种文本信息
                this.DrawParts(x, similarityResult, maxLocY);
            });

            // The stream is rewound so the caller can read the PNG from its start; the caller owns
            // the stream, while the canvas is disposed by its using declaration.
            var mem = new MemoryStream();
            image.SaveAsPng(mem);
            mem.Position = 0;
            return mem;
        }
    }
}
