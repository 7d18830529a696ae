// Stand-in for the few SixLabors.ImageSharp.Drawing members the comparison picture calls (the real package is
// under a paid licence and is not used here). A renderer is not rebuilt: DrawText marks the text's measured box
// in its colour and DrawPolygon marks its segments, both built on ImageSharp's own DrawImage.
using System.Numerics;
using SixLabors.Fonts;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace SixLabors.ImageSharp.Drawing.Processing;

public class RichTextOptions(Font font) : TextOptions(font);

public class DrawingOptions
{
    public Matrix3x2 Transform { get; set; } = Matrix3x2.Identity;
}

public static class DrawingExtensions
{
    public static IImageProcessingContext DrawText(this IImageProcessingContext context, string text, Font font, Color color, PointF location)
    {
        return context.DrawText(new DrawingOptions(), text, font, color, location);
    }

    public static IImageProcessingContext DrawText(this IImageProcessingContext context, DrawingOptions options, string text, Font font, Color color, PointF location)
    {
        var origin = Vector2.Transform(location, options.Transform);
        var box = TextMeasurer.MeasureBounds(text, new TextOptions(font) { Origin = origin });
        var corners = new PointF[]
        {
            new(box.Left, box.Top), new(box.Right, box.Top), new(box.Right, box.Bottom), new(box.Left, box.Bottom), new(box.Left, box.Top)
        };
        return context.DrawPolygon(color, 1, corners);
    }

    public static IImageProcessingContext DrawPolygon(this IImageProcessingContext context, Color color, float thickness, params PointF[] points)
    {
        var size = Math.Max(1, (int)thickness);
        using var dot = new Image<Rgba32>(size, size, color.ToPixel<Rgba32>());
        var bounds = context.GetCurrentSize();
        for (var i = 1; i < points.Length; i++)
        {
            var from = points[i - 1];
            var to = points[i];
            var steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(from, to)));
            for (var s = 0; s <= steps; s++)
            {
                var x = (int)(from.X + (to.X - from.X) * s / steps);
                var y = (int)(from.Y + (to.Y - from.Y) * s / steps);
                if (x >= 0 && y >= 0 && x < bounds.Width && y < bounds.Height)
                {
                    context.DrawImage(dot, new Point(x, y), 1f);
                }
            }
        }
        return context;
    }
}
