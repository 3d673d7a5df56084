namespace BradeZo;

/// <summary>Trwała pamięć ostatniego wyniku licencji (null, gdy pusta). Dostarcza ją aplikacja.</summary>
public interface ILicenseCache
{
    Task<CachedLicense?> LoadAsync(CancellationToken cancellationToken = default);
    Task SaveAsync(CachedLicense license, CancellationToken cancellationToken);
}
