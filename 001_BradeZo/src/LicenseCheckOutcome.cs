namespace BradeZo;

/// <summary>Przebieg kontroli online: czy serwer odpowiedział i jaki wynik zwrócił (lub null).</summary>
public sealed record LicenseCheckOutcome(bool ServerReachable, LicenseCheckResult? Result);
