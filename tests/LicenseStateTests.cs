/*
 * Tests LicenseState against an in-memory client and cache whose fields the tests set and read
 * directly, and tests LicenseAccessEvaluator on its own. xUnit makes a new class instance per
 * test, so each test gets fresh fakes. NewState builds a state with three days of grace and a fake
 * clock fixed at the given time.
 */
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;
using Xunit;

namespace BradeZo.Tests;

public sealed class LicenseStateTests
{
    /// <summary>
    /// All fake clocks are offset from this instant, so expiry cut-offs fall on exact day counts.
    /// </summary>
    private static readonly DateTimeOffset Start = new(2026, 1, 10, 10, 0, 0, TimeSpan.Zero);
    private readonly FakeClient _client = new();
    private readonly FakeCache _cache = new();

    private LicenseState NewState(DateTimeOffset now) =>
        new(_client, _cache, Options.Create(new LicenseOptions { GraceDays = 3 }), new FakeTimeProvider(now));

    private static LicenseCheckResult Valid(DateTimeOffset? validTo) =>
        new(LicenseStatus.Valid, validTo, "Jan Kowalski", "", ["EPARAGON_PRO"]);

    [Fact]
    public async Task OnlineCheckGrantsSavesAndRaisesChanged()
    {
        _client.Outcome = new(true, Valid(null));
        var state = NewState(Start);
        var changed = 0;
        state.Changed += () => changed++;

        // The key is padded and lower-case, and the test still expects access.
        Assert.True((await state.RefreshAsync(" abc ")).Granted);
        Assert.True(state.LastServerReachable);
        Assert.Equal(1, changed);
        // Modules is a list, so record equality holds only because the saved Result is the very
        // same instance the client returned.
        Assert.Equal(new CachedLicense { Result = _client.Outcome.Result!, MaxObservedUtc = Start }, _cache.Saved);
        Assert.True(state.HasAccess("eparagon_pro") && state.HasAccessStartingWith("EPARAGON_"));
        Assert.False(state.HasAccess("KSEF") || state.HasAccessStartingWith("KSEF_"));
        Assert.Equal("OK", state.AccessReason("EPARAGON_PRO"));
        Assert.Contains("innego produktu", state.AccessReason("KSEF"));
    }

    [Fact]
    public async Task OfflineKeepsSavedResultAndJudgesExpiryFromHighWaterMark()
    {
        // The licence ends at Start+10 and grace moves the cut-off to Start+13. At Start+12 the
        // default unreachable client leaves the saved result in use: access is granted and the
        // mark rises to Start+12.
        _cache.Saved = new CachedLicense { Result = Valid(Start.AddDays(10)), MaxObservedUtc = Start };
        var state = NewState(Start.AddDays(12));

        Assert.True((await state.RefreshAsync("ABC")).Granted);
        Assert.False(state.LastServerReachable);
        Assert.Equal(LicenseStatus.Valid, state.Status);
        Assert.Equal(Start.AddDays(12), _cache.Saved.MaxObservedUtc);

        // Start+14 is past Start+13, so the reason names ValidTo in yyyy-MM-dd form.
        Assert.Contains("2026-01-20", (await NewState(Start.AddDays(14)).RefreshAsync("ABC")).Reason);

        // Restarted with the clock set back, offline and then online: the mark stays, the licence stays expired.
        var setBack = NewState(Start.AddDays(1));
        Assert.False((await setBack.RefreshAsync("ABC")).Granted);
        // A valid online answer with the same ValidTo is still expected to deny, because the kept
        // mark of Start+14 is judged, not the Start+1 clock.
        _client.Outcome = new(true, Valid(Start.AddDays(10)));
        Assert.False((await setBack.RefreshAsync("ABC")).Granted);
        Assert.Equal(Start.AddDays(14), _cache.Saved.MaxObservedUtc);
    }

    [Fact]
    public void FirstDecisionLoadsSavedLicenceAndBlankKeyCountsAsNone()
    {
        _cache.Saved = new CachedLicense { Result = Valid(null), MaxObservedUtc = Start };
        var state = NewState(Start);
        var changed = 0;
        state.Changed += () => changed++;
        // This throwing handler runs after the counter; both key changes must still count without
        // the exception escaping.
        state.Changed += () => throw new InvalidOperationException();

        state.SetConfiguredKey("abc");
        Assert.True(state.CurrentDecision().Granted);
        // A whitespace-only key is expected to give the missing-key reason.
        state.SetConfiguredKey("   ");
        Assert.Contains("klucza", state.AccessReason());
        Assert.Equal(2, changed);
    }

    [Fact]
    public void EvaluatorDeniesInOrderAndGrantsWithinGrace()
    {
        // ValidTo equals Start, so with three days of grace the cut-off is exactly Start+3.
        var valid = new CachedLicense { Result = Valid(Start), MaxObservedUtc = Start };
        string Denied(CachedLicense? cached, string key, DateTimeOffset now)
        {
            var decision = LicenseAccessEvaluator.Evaluate(cached, key, now, 3);
            Assert.False(decision.Granted);
            return decision.Reason;
        }

        // An empty key is rejected before the missing cache is checked. A non-Valid status then
        // returns its own message when it is not blank, otherwise a generic text.
        Assert.Contains("klucza", Denied(null, "", Start));
        Assert.Contains("serwerem", Denied(null, "K", Start));
        Assert.Equal("Zablokowany.", Denied(valid with { Result = new(LicenseStatus.Invalid, null, null, "Zablokowany.", []) }, "K", Start));
        Assert.NotEmpty(Denied(valid with { Result = Valid(null) with { Status = LicenseStatus.Unknown } }, "K", Start));
        // One tick past Start+3 is denied, while exactly Start+3 grants because the comparison is
        // a strict greater-than.
        Assert.Contains("2026-01-10", Denied(valid, "K", Start.AddDays(3).AddTicks(1)));
        Assert.Equal("OK", LicenseAccessEvaluator.Evaluate(valid, "K", Start.AddDays(3), 3).Reason);
    }

    private sealed class FakeClient : ILicenseClient
    {
        /// <summary>
        /// By default the server is unreachable with no result, which the offline test depends on.
        /// </summary>
        public LicenseCheckOutcome Outcome = new(false, null);

        public Task<LicenseCheckOutcome> CheckAsync(string? licenseKey, string deviceId, CancellationToken cancellationToken) =>
            Task.FromResult(Outcome);
    }

    private sealed class FakeCache : ILicenseCache
    {
        public CachedLicense? Saved;

        public Task<CachedLicense?> LoadAsync(CancellationToken cancellationToken = default) => Task.FromResult(Saved);

        /// <summary>
        /// The assignment stores the licence, and its value becomes the completed task's result.
        /// </summary>
        public Task SaveAsync(CachedLicense license, CancellationToken cancellationToken) => Task.FromResult(Saved = license);
    }
}
