// Replacement for the studio's TPLib library (TPLib.Debugging.Console.StringConverter, StringConverterAttribute, StringToStringCollectionEntryConverter): turns a typed console argument into a command's parameter value.
using System;
using System.Collections.Generic;

namespace TPLib.Debugging.Console
{
    /// <summary>Converts the text of one console argument into the value a parameter takes.</summary>
    public abstract class StringConverter
    {
        /// <summary>True and the value when the text converts; false and a message for the console otherwise.</summary>
        public abstract bool TryConvert(string text, out object value, out string error);
    }

    /// <summary>Names the StringConverter type that converts the marked parameter's argument.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class StringConverterAttribute : Attribute
    {
        public StringConverterAttribute(Type converterType)
        {
            ConverterType = converterType;
        }

        public Type ConverterType { get; }
    }

    /// <summary>
    /// Accepts only one of the entries of a collection (ids of the game's data); the exact spelling is
    /// preferred, else an entry matching without regard to case.
    /// </summary>
    public abstract class StringToStringCollectionEntryConverter : StringConverter
    {
        protected abstract List<string> Entries { get; }

        public override bool TryConvert(string text, out object value, out string error)
        {
            List<string> entries = Entries ?? new List<string>();
            string match = entries.Find(entry => entry == text) ?? entries.Find(entry => string.Equals(entry, text, StringComparison.OrdinalIgnoreCase));
            if (match == null)
            {
                value = null;
                error = $"'{text}' is not one of: {string.Join(", ", entries)}.";
                return false;
            }

            value = match;
            error = null;
            return true;
        }
    }
}
