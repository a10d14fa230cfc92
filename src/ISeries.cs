using System.Collections.Generic;

/// <summary>
/// The settings of one series (app id): its puzzle mode, the package rows that are group headers,
/// the set ids it sells and how the player's wallet maps to bought sets.
/// </summary>
public interface ISeries
{
    PUZZLE_MODE mode { get; }
    List<string> invalidatePackageNames { get; }
    List<string> oldPremiumPackageNames { get; }
    List<string> invalidateIAPNames { get; }
    List<string> premiumPackageNames { get; }

    List<string> GetPurchasedPackageNames();
}
