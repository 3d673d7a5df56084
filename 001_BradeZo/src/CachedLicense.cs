namespace BradeZo;

/// <summary>Zapamiętany wynik licencji z najpóźniejszym zaobserwowanym czasem UTC (nigdy się nie cofa).</summary>
public sealed record CachedLicense
{
    public required LicenseCheckResult Result { get; init; }
    public DateTimeOffset MaxObservedUtc { get; init; }
}
