
/*
 * Gathers TextMeshPro rich-text tags, single characters and composite format strings as constants,
 * along with helpers that wrap numbers in them. FormatColoredNumber picks a colour from the
 * number's sign: RedColor below zero, GreenColor above zero, BrownColor at zero. It adds a "+"
 * only for positive numbers, because negative numbers already format with their own "-". The icon
 * helpers put a plain number style, a space and an optional sprite tag together, with the sprite
 * either full size or at 80%.
 */
namespace Kingdom.Application.Generic
{
    public static class TextUtils
    {
        // Styles
        public const string NumberFontOpenTag = "<style=\"Number\">";
        public const string OutlinedNumberFontOpenTag = "<style=\"OutlinedNumber\">";
        public const string NumberFontCloseTag = "</style>";

        public const string CaviarDreamFont = "<font=\"CaviarDreams SDF\">";
        public const string FontCloseTag = "</font>";

        // Colors
        public const string ColorOpenTag = "<color=#{0}>";
        /// <summary>
        /// Closes the tag opened by ColorOpenTag. ColorOpenTag takes the hex digits without the '#'
        /// as argument {0}.
        /// </summary>
        public const string ColorCloseTag = "</color>";

        // Basic char
        public const string Plus = "+";
        public const string Minus = "-";
        public const string Zero = "0";
        public const string Space = " ";
        /// <summary>
        /// The nobr wrapper stops TextMeshPro from breaking a line at this space.
        /// </summary>
        public const string UnbreakableSpace = "<nobr> </nobr>";
        public const string Percent = "%";
        public const string Hover = "/";
        public const string Colon = ":";
        // Colored texts
        public const string Positive = "Positive";
        public const string Negative = "Negative";
        public const string Normal = "Normal";

        // formats
        public const string IconTag = "<sprite name=\"{0}\">";
        public const string SmallIconTag = "<size=80%><sprite name=\"{0}\"></size>";
        /// <summary>
        /// Takes the size percentage in {0} and the sprite name in {1}. For example, 120 and "Gold"
        /// give &lt;size=120%&gt;&lt;sprite name="Gold"&gt;&lt;/size&gt;.
        /// </summary>
        public const string SizedIconTag = "<size={0}%><sprite name=\"{1}\"></size>";
        /// <summary>
        /// Takes the hex colour in {0} and the text in {1}. For example, RedColor and "x" give
        /// &lt;color=#EE6150&gt;x&lt;/color&gt;.
        /// </summary>
        public const string FormattedColor = ColorOpenTag + "{1}" + ColorCloseTag;
        /// <summary>
        /// Takes the sign in {0} and the number in {1}, so the caller chooses the sign.
        /// </summary>
        public const string FormattedNumber = NumberFontOpenTag + "{0}{1}"+ NumberFontCloseTag;
        public const string FormattedOutlinedNumber = OutlinedNumberFontOpenTag + "{0}{1}" + NumberFontCloseTag;
        /// <summary>
        /// Takes the hex colour in {0}, the sign in {1} and the number in {2}. The colour tag sits
        /// inside the Number style, and the two close in reverse order.
        /// </summary>
        public const string FormattedColoredNumber = NumberFontOpenTag + ColorOpenTag + "{1}{2}" + ColorCloseTag + NumberFontCloseTag;

        // Colors
        public const string RedColor = "EE6150";
        public const string GreenColor = "C2A65E";
        public const string BrownColor = "603E2C";


        //Bold
        public const string BoldOpen = "<b>";
        public const string BoldClose = "</b>";
        public const string BoldFormat = BoldOpen + "{0}" + BoldClose;

        //Italic
        public const string Italic = "<i>{0}</i>";

        //Commas
        public const string Comma = ",";
        public const string OpenParenthesis = "(";
        public const string CloseParenthesis = ")";
        public const string OpenBracket = "[";
        public const string CloseBracket = "]";

        // Sizes
        public const string EightyPercentSize = "<size=80%>{0}</size>";

        //Styles
        public const string StyleOpen = "<style={0}>";
        public const string StyleClose = "</style>";

        /// <summary>
        /// Returns a string formatted with colors and style
        /// </summary>
        public static string FormatColoredNumber(int number)
        {
            // Example: -3 gives red with no sign and formats as -3. 5 gives GreenColor and +5. 0
            // gives BrownColor and plain 0.
            string color = number < 0 ? RedColor : number > 0 ? GreenColor : BrownColor;
            string sign = number < 0 ? string.Empty : number > 0 ? Plus : string.Empty;
            return string.Format(FormattedColoredNumber, color, sign, number);
        }

        public static string FormatColoredNumber(float number, string formatNumber = "0.###")
        {
            string color = number < 0 ? RedColor : number > 0 ? GreenColor : BrownColor;
            string sign = number < 0 ? string.Empty : number > 0 ? Plus : string.Empty;
            // The default "0.###" format keeps up to three decimals and drops trailing zeros, so
            // 1.5f gives +1.5, 2f gives +2 and 0.12345f gives +0.123.
            return string.Format(FormattedColoredNumber, color, sign, number.ToString(formatNumber));
        }

        /// <summary>
        /// Returns a formatted number with an icon
        /// </summary>
        public static string FormatIconNumber(float number, string sign, string icon)
        {
            // Adds no colour. Space is appended even when icon is null or empty, so the result
            // then ends with a trailing space.
            return string.Format(FormattedNumber, sign , number) + Space + (string.IsNullOrEmpty(icon) ? string.Empty : string.Format(IconTag, icon));
        }

        public static string FormatSmallIconNumber(float number, string sign, string icon)
        {
            // Same as FormatIconNumber, except the sprite is wrapped in an 80% size tag.
            return string.Format(FormattedNumber, sign, number) + Space + (string.IsNullOrEmpty(icon) ? string.Empty : string.Format(SmallIconTag, icon));
        }
    }
}
