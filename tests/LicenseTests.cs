using PostureRules;

namespace Zalvevan.AiSports.Postures.Tests;

[Collection("licensed")]
public class LicenseTests
{
    [Fact]
    public void Validate_WithoutLicenceFile_RefusesWithCode10()
    {
        // Tests in one xUnit collection run one at a time, so moving the shared licence file aside
        // cannot race the other licensed tests.
        var aside = LicensedFixture.LicenseFile + ".aside";
        File.Move(LicensedFixture.LicenseFile, aside);
        try
        {
            var error = Assert.Throws<LicenseException>(() => LicenseValidator.Validate());
            Assert.Equal(10, error.ErrorCode);
        }
        finally
        {
            // Restored in finally, because every later test in the collection needs the file.
            File.Move(aside, LicensedFixture.LicenseFile);
        }
    }
}
