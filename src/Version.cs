/*
 * Compares dotted version strings numerically piece by piece and returns -1, 0 or 1; subclasses
 * supply their own version through Number.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class Version
{
    public static int Compare(string a, string b)
    {
        var aInts = VersionStringToInts(a);
        var bInts = VersionStringToInts(b);

        // A missing piece counts as 0, so "1.2" equals "1.2.0", and pieces compare as integers, so
        // "1.10" is greater than "1.9".
        for (var i = 0; i < Mathf.Max(aInts.Length, bInts.Length); i++)
        {
            if (VersionPiece(aInts, i) < VersionPiece(bInts, i))
            {
                return -1;
            }

            if (VersionPiece(aInts, i) > VersionPiece(bInts, i))
            {
                return 1;
            }
        }

        return 0;
    }

    private static int VersionPiece(IList<int> versionInts, int pieceIndex)
    {
        return pieceIndex < versionInts.Count ? versionInts[pieceIndex] : 0;
    }

    private static int[] VersionStringToInts(string version)
    {
        int piece;
        // A piece that is not numeric becomes 0, so "1.beta" equals "1.0".
        return version.Split('.').Select(v => int.TryParse(v, out piece) ? piece : 0).ToArray();
    }

    public abstract string Number { get; }
}
