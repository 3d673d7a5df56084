namespace BradeZo;

/// <summary>Ustawienia licencji: identyfikator urządzenia i liczba dni karencji po dacie ważności.</summary>
public sealed class LicenseOptions
{
    public string DeviceId { get; set; } = "";
    public int GraceDays { get; set; }
}
