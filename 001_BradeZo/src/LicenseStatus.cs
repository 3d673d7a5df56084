namespace BradeZo;

/// <summary>Status licencji: brak pomiaru, ważna lub odrzucona przez serwer.</summary>
public enum LicenseStatus
{
    Unknown,
    Valid,
    Invalid,
}
