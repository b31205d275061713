// Replacement for the studio's TPLib library (global TPHelpers): comparisons by a serialized operator, shuffles and small helpers.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Declared in the global namespace: the game names it with no using, with `using static TPHelpers;`, and calls its
/// extension methods from files that import no library namespace.
/// </summary>
public static class TPHelpers
{
    /// <summary>A comparison picked in data. The game spells some operators in several ways; each spelling is the same operator.</summary>
    public enum E_GenericComparison
    {
        Equal = 0,
        Different = 1,
        LessThan = 2,
        LessThanOrEqualTo = 3,
        GreaterThan = 4,
        GreatThan = GreaterThan,
        GreaterThanOrEqualTo = 5,
        GreaterOrEqualTo = GreaterThanOrEqualTo,
        GREATER_OR_EGAL = GreaterThanOrEqualTo,
        equalOrGreater = GreaterThanOrEqualTo,
    }

    /// <summary>Whether "value comparison reference" holds, e.g. value >= reference (also an extension: see TPHelpersExtensions).</summary>
    public static bool GenericComparison<T>(T value, T reference, E_GenericComparison comparison) where T : IComparable<T>
    {
        int order = value.CompareTo(reference);
        switch (comparison)
        {
            case E_GenericComparison.Equal: return order == 0;
            case E_GenericComparison.Different: return order != 0;
            case E_GenericComparison.LessThan: return order < 0;
            case E_GenericComparison.LessThanOrEqualTo: return order <= 0;
            case E_GenericComparison.GreaterThan: return order > 0;
            case E_GenericComparison.GreaterThanOrEqualTo: return order >= 0;
            default: throw new ArgumentOutOfRangeException(nameof(comparison), comparison, null);
        }
    }

    /// <summary>The operator as written in text: "=", "!=", "<", "<=", ">", ">=".</summary>
    public static string ToText(this E_GenericComparison comparison)
    {
        switch (comparison)
        {
            case E_GenericComparison.Equal: return "=";
            case E_GenericComparison.Different: return "!=";
            case E_GenericComparison.LessThan: return "<";
            case E_GenericComparison.LessThanOrEqualTo: return "<=";
            case E_GenericComparison.GreaterThan: return ">";
            case E_GenericComparison.GreaterThanOrEqualTo: return ">=";
            default: return comparison.ToString();
        }
    }

    /// <summary>Shuffles the list in place (Fisher-Yates, on UnityEngine.Random).</summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    /// <summary>An item of the list picked at random (default when it is empty).</summary>
    public static T RandomElement<T>(this IList<T> list)
        => list == null || list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];

    /// <summary>A value between range.x and range.y, picked at random.</summary>
    public static float RandomFloatInRange(this Vector2 range) => UnityEngine.Random.Range(range.x, range.y);

    /// <summary>Shows (opaque) or hides (transparent) the group; with changeInteraction, it also takes or lets through input.</summary>
    public static void Display(this CanvasGroup canvasGroup, bool show, bool changeInteraction = true)
    {
        canvasGroup.alpha = show ? 1f : 0f;
        if (changeInteraction)
        {
            canvasGroup.interactable = show;
            canvasGroup.blocksRaycasts = show;
        }
    }

    /// <summary>Shows or hides the group, input included.</summary>
    public static void ChangeDisplay(this CanvasGroup canvasGroup, bool show) => canvasGroup.Display(show);

    /// <summary>A whole number between range.x and range.y (range.y included unless excludeMax).</summary>
    public static int RandomIntInRange(Vector2 range, bool excludeMax)
    {
        int min = Mathf.RoundToInt(range.x);
        int max = Mathf.RoundToInt(range.y);
        return UnityEngine.Random.Range(min, excludeMax ? max : max + 1);
    }

    /// <summary>Destroys every child GameObject of the transform.</summary>
    public static void DestroyChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
            UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
    }
}

/// <summary>
/// The extension form of TPHelpers.GenericComparison. Kept apart because `using static TPHelpers;` brings in static
/// methods by their simple name only when they are not extensions, and the game calls GenericComparison both ways.
/// </summary>
public static class TPHelpersExtensions
{
    public static bool GenericComparison<T>(this T value, T reference, TPHelpers.E_GenericComparison comparison) where T : IComparable<T>
        => TPHelpers.GenericComparison(value, reference, comparison);
}
