/*
 * Extension helpers for building tooltip text. They wrap strings or builders into ImportanceString
 * or StringCanDisplayTrait values, and append spacing, parentheses, color tags and localized text
 * to a StringBuilder. Each StringBuilder helper returns the builder so calls can be chained.
 */
using System.Linq;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.Localization;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions {
  public static class StringExtensions {
    public static ImportanceString ToImportanceString(this StringBuilder stringBuilder, int importance = 0) {
      return new ImportanceString(content: stringBuilder.ToString(), importance: importance);
    }

    public static ImportanceString ToImportanceString(this string text, int importance = 0) {
      return new ImportanceString(content: text, importance: importance);
    }

    public static StringBuilder AppendSpace(this StringBuilder strBldr) { return strBldr.Append(" "); }

    /// <summary>
    /// The nobr rich-text tag keeps the space from being used as a line-break point.
    /// </summary>
    public static StringBuilder AppendUnbreakableSpace(this StringBuilder strBldr) {
      return strBldr.Append("<nobr> </nobr>");
    }

    public static StringBuilder AppendDblSpace(this StringBuilder strBldr) { return strBldr.Append("  "); }

    public static StringBuilder AppendLocalised(this StringBuilder strBldr, string key) {
      return strBldr.Append(Localizer.Get(key));
    }

    /// <summary>
    /// A missing key appends nothing, whereas AppendLocalised appends whatever Localizer.Get
    /// returns.
    /// </summary>
    public static StringBuilder TryAppendLocalised(this StringBuilder strBldr, string key) {
      if (Localizer.TryGet(key, out var localizedText)) {
        strBldr.Append(localizedText);
      }

      return strBldr;
    }

    public static StringBuilder AppendFormatLocalised(this StringBuilder strBldr, string key,
        params object[]         formatted) {
      return strBldr.Append(Localizer.Format(key, formatted));
    }

    /// <summary>
    /// Because it is an extension, this can be called on a null reference; the caller must keep the
    /// returned builder, since the new instance is not written back to the caller's variable.
    /// </summary>
    public static StringBuilder NewOrClear(this StringBuilder strBldr) {
      if (strBldr == null) {
        strBldr = new StringBuilder();

        return strBldr;
      }

      return strBldr.Clear();
    }

    public static StringBuilder AppendWithColor(this StringBuilder strBldr, string text, string colorHex) {
      // Example: AppendWithColor("Gold", "FFD700") appends "<color=#FFD700>Gold</color>", so
      // colorHex is passed without the '#'.
      return strBldr.Append($"<color=#{colorHex}>").Append(text).Append("</color>");
    }

    public static StringBuilder OpenParenthesis(this StringBuilder strBldr) { return strBldr.Append("("); }

    public static StringBuilder CloseParenthesis(this StringBuilder strBldr) { return strBldr.Append(")"); }

    public static StringCanDisplayTrait ToCanDisplayTrait(this string text) {
      return new StringCanDisplayTrait { Text = text, };
    }

    /// <summary>
    /// Traits are only filled by this overload; the single-argument one sets Text alone.
    /// </summary>
    public static StringCanDisplayTrait ToCanDisplayTrait(this string text,
        RefTrait[]                                                   refTraits, bool canDisplayTraits) {
      return new StringCanDisplayTrait { Text = text, Traits = refTraits, ShouldDisplayTrait = canDisplayTraits, };
    }
  }
}
