// generated

using Melvezo;

public class DirectiveToConfig
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Generated code")]
    public static void Apply()
    {
        // Each call to Apply writes the fixed Variant value Release into the shared game config
        // and sets nothing else.
        Config config = GameSystem.Config;
        config.Add("Variant", "Release");
    }
}
