using System.Globalization;

namespace BradeZo;

/// <summary>Rozstrzyga o dostępie dla klucza na podstawie zapamiętanej licencji.</summary>
public static class LicenseAccessEvaluator
{
    public static AccessDecision Evaluate(CachedLicense? cached, string configuredKey, DateTimeOffset now, int graceDays)
    {
        if (string.IsNullOrEmpty(configuredKey))
            return Denied("Nie podano klucza licencji.");
        if (cached is null)
            return Denied("Brak danych licencji — najpierw połącz się z serwerem licencji.");
        var result = cached.Result;
        if (result.Status != LicenseStatus.Valid)
            return Denied(string.IsNullOrWhiteSpace(result.Message) ? "Licencja nie jest ważna." : result.Message);
        // The later of the clock and the high-water mark is judged, so a clock set back never extends a licence.
        var judged = now > cached.MaxObservedUtc ? now : cached.MaxObservedUtc;
        if (result.ValidTo is { } validTo && judged > validTo.AddDays(graceDays))
            return Denied($"Licencja wygasła {validTo.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}.");
        return new AccessDecision { Granted = true, Reason = "OK", Modules = result.Modules };
    }

    private static AccessDecision Denied(string reason) => new() { Reason = reason };
}
