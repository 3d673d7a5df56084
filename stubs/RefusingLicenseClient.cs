// Stand-in for the online licence server, which cannot be reached here. It answers every check as a
// reachable server and always refuses: no key is ever accepted.
namespace BradeZo.Stubs;

/// <summary>Zastępczy serwer licencji: odpowiada na każdą kontrolę odmową.</summary>
public sealed class RefusingLicenseClient : ILicenseClient
{
    public Task<LicenseCheckOutcome> CheckAsync(string? licenseKey, string deviceId, CancellationToken cancellationToken) =>
        Task.FromResult(new LicenseCheckOutcome(true, new LicenseCheckResult(
            LicenseStatus.Invalid, null, null,
            $"Klucz licencji \"{licenseKey}\" nie jest ważny dla urządzenia \"{deviceId}\".", [])));
}
