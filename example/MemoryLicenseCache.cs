namespace BradeZo.Example;

/// <summary>Pamięć licencji aplikacji, tu tylko w pamięci procesu.</summary>
public sealed class MemoryLicenseCache : ILicenseCache
{
    private CachedLicense? _saved;

    public Task<CachedLicense?> LoadAsync(CancellationToken cancellationToken = default) => Task.FromResult(_saved);

    public Task SaveAsync(CachedLicense license, CancellationToken cancellationToken) => Task.FromResult(_saved = license);
}
