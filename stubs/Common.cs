// Stand-in for the maker's Zalvevan.AiSports.Common library, which is not part of this source:
// the debug trace and the licence record that LicenseValidator reads.
using System.Diagnostics;

namespace Zalvevan.AiSports.Common
{
    /// <summary>
    /// 调试输出
    /// </summary>
    public static class DebugTracker
    {
        public static void Output(string tag, string message, params object[] args)
        {
            Trace.WriteLine($"[{tag}] {message} {string.Join(", ", args ?? [])}");
        }
    }
}

namespace Zalvevan.AiSports.Common.Things
{
    public enum LicenseType
    {
        Trial
    }

    /// <summary>
    /// 许可证内容
    /// </summary>
    public class LicenseInfo
    {
        public string MachineId { get; set; }
        public LicenseType Type { get; set; }
        public long GrantTimestamp { get; set; }
    }
}
