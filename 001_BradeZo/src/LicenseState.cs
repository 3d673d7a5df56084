namespace BradeZo;

/// <summary>Aktualny stan licencji w pamięci + stan dostępu. Wstrzyknij jako singleton.</summary>
public sealed class LicenseState
{
    private readonly ILicenseClient _client;
    private readonly ILicenseCache _cache;
    private readonly LicenseOptions _options;
    private readonly TimeProvider _time;
    private readonly Microsoft.Extensions.Logging.ILogger<LicenseState>? _log;
    /// <summary>
    /// A single permit serializes loading and online refreshes.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);
    private CachedLicense? _cached;
    private bool _loaded;
    private string _configuredKey = "";

    public LicenseState(
        ILicenseClient client,
        ILicenseCache cache,
        Microsoft.Extensions.Options.IOptions<LicenseOptions> options,
        TimeProvider time,
        Microsoft.Extensions.Logging.ILogger<LicenseState>? log = null)
    {
        _client = client;
        _cache = cache;
        _options = options.Value;
        _time = time;
        _log = log;
    }

    /// <summary>Zdarzenie zgłaszane po zmianie informacji o licencji (np. dane z serwera wrócą w tle).</summary>
    public event Action? Changed;

    /// <summary>Data ważności licencji z ostatniego zapamiętanego pomiaru (lub null).</summary>
    public DateTimeOffset? ValidTo => _cached?.Result.ValidTo;
    /// <summary>Status ostatniego pomiaru.</summary>
    public LicenseStatus Status => _cached?.Result.Status ?? LicenseStatus.Unknown;
    /// <summary>Nazwisko licencjobiorcy z ostatniego pomiaru lub null.</summary>
    public string? LicenseeName => _cached?.Result.LicenseeName;
    /// <summary>Komunikat serwera z ostatniego pomiaru lub pusty.</summary>
    public string Message => _cached?.Result.Message ?? "";
    /// <summary>Moduły licencji z ostatniego pomiaru.</summary>
    public IReadOnlyList<string> Modules => _cached?.Result.Modules ?? Array.Empty<string>();
    /// <summary><c>true</c>, gdy ostatnia kontrola dotarła do serwera.</summary>
    public bool LastServerReachable { get; private set; }

    /// <summary>Bieżąca decyzja dostępu (na danych z pamięci).</summary>
    public AccessDecision CurrentDecision()
    {
        EnsureLoaded();
        return LicenseAccessEvaluator.Evaluate(_cached, _configuredKey, _time.GetUtcNow(), _options.GraceDays);
    }

    /// <summary>True gdy dostęp przyznany i zawiera co najmniej jeden z podanych modułów.</summary>
    public bool HasAccess(params string[] requiredAnyModules)
    {
        var d = CurrentDecision();
        if (!d.Granted) return false;
        // With no modules given, any granted licence is enough.
        return requiredAnyModules.Length == 0 || d.HasAnyModule(requiredAnyModules);
    }

    /// <summary>True gdy dostęp przyznany i zawiera co najmniej jeden moduł zaczynający się od któregoś prefiksu (np. "EPARAGON_").</summary>
    public bool HasAccessStartingWith(params string[] modulePrefixes)
    {
        var d = CurrentDecision();
        if (!d.Granted) return false;
        return modulePrefixes.Length == 0 || d.HasAnyModuleStartingWith(modulePrefixes);
    }

    /// <summary>Przyczyna odmowy do pokazania użytkownikowi.</summary>
    public string AccessReason(params string[] requiredAnyModules)
    {
        var d = CurrentDecision();
        if (!d.Granted) return d.Reason;
        if (requiredAnyModules.Length > 0 && !d.HasAnyModule(requiredAnyModules))
            return "Licencja jest ważna, ale dotyczy innego produktu (brak modułu e-Paragon).";
        return "OK";
    }

    /// <summary>Przyczyna odmowy (preferowana dla modułów zaczynających się od prefiksów).</summary>
    public string AccessReasonStartingWith(params string[] modulePrefixes)
    {
        var d = CurrentDecision();
        if (!d.Granted) return d.Reason;
        if (modulePrefixes.Length > 0 && !d.HasAnyModuleStartingWith(modulePrefixes))
            return "Licencja jest ważna, ale dotyczy innego produktu (brak modułu e-Paragon).";
        return "OK";
    }

    /// <summary>
    /// Ustawia domyślny klucz używany w okresowych odświeżeniach i dostępie, gdy nie podano innego klucza.
    /// </summary>
    public void SetConfiguredKey(string? licenseKey)
    {
        _configuredKey = LicenseKeyNormalizer.Normalize(licenseKey);
        // Listener exceptions are swallowed so setting the key always completes.
        try { Changed?.Invoke(); } catch { }
    }

    /// <summary>Kontrola online (backstop). Przy sukcesie aktualizuje pamięć podręczną i zgłasza <see cref="Changed"/>.</summary>
    public async Task<AccessDecision> RefreshAsync(string? licenseKey, CancellationToken cancellationToken = default)
    {
        await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Load the saved licence once, before the first check, so the high-water mark and the
            // offline fallback build on persisted data.
            if (!_loaded)
            {
                _cached = await _cache.LoadAsync(cancellationToken).ConfigureAwait(false);
                _loaded = true;
            }
            // The key is stored normalized even if the check below fails. The client still
            // receives the raw key.
            _configuredKey = LicenseKeyNormalizer.Normalize(licenseKey);

            var outcome = await _client.CheckAsync(licenseKey, _options.DeviceId, cancellationToken).ConfigureAwait(false);
            // This is set on every check, including when no result came back.
            LastServerReachable = outcome.ServerReachable;
            var now = _time.GetUtcNow();
            // Only a reachable server that returns a result replaces the cached licence. Otherwise
            // the last saved result is kept.
            if (outcome.ServerReachable && outcome.Result is { } result)
            {
                // MaxObservedUtc never moves backwards: with a stored 10:00 and a clock now
                // reading 09:00, it stays at 10:00.
                var prevObserved = _cached?.MaxObservedUtc ?? DateTimeOffset.MinValue;
                _cached = new CachedLicense
                {
                    Result = result,
                    MaxObservedUtc = now > prevObserved ? now : prevObserved,
                };
                await _cache.SaveAsync(_cached, cancellationToken).ConfigureAwait(false);
            }
            else if (_cached is not null && now > _cached.MaxObservedUtc)
            {
                // Brak wyniku z serwera, ale zegar posunął się do przodu — utrwalamy wykryty postęp.
                _cached = _cached with { MaxObservedUtc = now };
                await _cache.SaveAsync(_cached, cancellationToken).ConfigureAwait(false);
            }
        }
        finally
        {
            _lock.Release();
        }

        // Evaluated after the lock is released, from whatever _cached holds at that moment.
        var decision = LicenseAccessEvaluator.Evaluate(_cached, _configuredKey, _time.GetUtcNow(), _options.GraceDays);
        // Raised after every refresh, even when nothing changed. Subscriber exceptions are
        // swallowed so they cannot fail the refresh.
        try { Changed?.Invoke(); } catch { }
        return decision;
    }

    private void EnsureLoaded()
    {
        // Fast path without the lock. The repeated check below covers a load that finished while
        // this call waited.
        if (_loaded) return;
        // This blocks the calling thread, including while a RefreshAsync call holds the lock.
        _lock.Wait();
        try
        {
            if (!_loaded)
            {
                _cached = _cache.LoadAsync().GetAwaiter().GetResult();
                _loaded = true;
            }
        }
        finally
        {
            _lock.Release();
        }
    }
}
