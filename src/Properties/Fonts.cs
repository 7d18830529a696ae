/*
 * Reads the embedded DejaVuSans.ttf resource into a byte array by copying its manifest stream
 * through a memory stream.
 */
namespace PostureRules;

/// <summary>
/// 内嵌字体（DejaVu Sans，许可见 Properties/Fonts/LICENSE-DejaVu.txt）
/// </summary>
internal static class Fonts
{
    public static byte[] GetFontBuffer()
    {
        using var stream = typeof(Fonts).Assembly.GetManifestResourceStream("DejaVuSans.ttf");
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        return buffer.ToArray();
    }
}
