namespace BradeZo;

/// <summary>Klient serwera licencji: sprawdza klucz online dla urządzenia. Dostarcza go aplikacja.</summary>
public interface ILicenseClient
{
    Task<LicenseCheckOutcome> CheckAsync(string? licenseKey, string deviceId, CancellationToken cancellationToken);
}
