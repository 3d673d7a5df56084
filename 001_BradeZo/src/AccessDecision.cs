namespace BradeZo;

/// <summary>Decyzja dostępu wraz z przyczyną ("OK" przy dostępie) i modułami licencji.</summary>
public sealed class AccessDecision
{
    public bool Granted { get; init; }
    public string Reason { get; init; } = "";
    public IReadOnlyList<string> Modules { get; init; } = Array.Empty<string>();

    /// <summary>True gdy licencja ma którykolwiek z podanych modułów (bez względu na wielkość liter).</summary>
    public bool HasAnyModule(params string[] modules) =>
        Modules.Any(m => modules.Any(r => string.Equals(m, r, StringComparison.OrdinalIgnoreCase)));

    /// <summary>True gdy któryś moduł zaczyna się od któregoś prefiksu (bez względu na wielkość liter).</summary>
    public bool HasAnyModuleStartingWith(params string[] prefixes) =>
        Modules.Any(m => prefixes.Any(p => m.StartsWith(p, StringComparison.OrdinalIgnoreCase)));
}
