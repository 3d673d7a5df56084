namespace BradeZo;

/// <summary>Wynik kontroli licencji zwrócony przez serwer; brak daty ważności oznacza licencję bezterminową.</summary>
public sealed record LicenseCheckResult(
    LicenseStatus Status,
    DateTimeOffset? ValidTo,
    string? LicenseeName,
    string Message,
    IReadOnlyList<string> Modules);
