/*
 * Adds a constructor that stores an error code with the message and cause.
 */
namespace PostureRules;

internal partial class LicenseException
{
    public LicenseException(string message, int errorCode, Exception innerException) : base(message, innerException)
    {
        ErrorCode = errorCode;
    }
}
