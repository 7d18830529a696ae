using System.Reflection;
using PostureRules;
using Yunzhi.Common;
using Zalvevan.AiSports.Common.Things;

namespace Zalvevan.AiSports.Postures.Tests;

/// <summary>
/// Test-only: begins behind the licence check. Writes a placeholder licence file beside the test assembly and
/// sets LicenseValidator's private static state (a current licence for the cached machine id). Nothing outside
/// the tests does this; without it every licensed class refuses.
/// </summary>
public sealed class LicensedFixture
{
    /// <summary>
    /// Beside the test assembly, the folder the licence file is looked for in when these tests run.
    /// </summary>
    internal static readonly string LicenseFile = Path.Combine(AppContext.BaseDirectory, "yz_ai_sport.lic");

    public LicensedFixture()
    {
        // Must exist: with the file missing, Validate refuses with code 10 (see LicenseTests).
        File.WriteAllText(LicenseFile, "placeholder");
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
        var type = typeof(LicenseValidator);
        type.GetField("_machineId", flags)!.SetValue(null, "test-machine");
        type.GetField("_remainingChecks", flags)!.SetValue(null, int.MaxValue);
        // MachineId must equal the _machineId set above; GrantTimestamp is now, so the trial
        // starts when the tests start.
        type.GetField("_license", flags)!.SetValue(null, new LicenseInfo
        {
            MachineId = "test-machine",
            Type = LicenseType.Trial,
            GrantTimestamp = Saber.Timestamp()
        });
    }
}

[CollectionDefinition("licensed")]
public class LicensedCollection : ICollectionFixture<LicensedFixture>
{
}
