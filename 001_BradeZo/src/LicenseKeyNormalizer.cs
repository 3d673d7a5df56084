namespace BradeZo;

/// <summary>Klucz licencji bez białych znaków na brzegach, wielkimi literami; dla null pusty.</summary>
public static class LicenseKeyNormalizer
{
    public static string Normalize(string? licenseKey) => licenseKey?.Trim().ToUpperInvariant() ?? "";
}
