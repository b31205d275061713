using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Kingdom.Application.Generic
{
	/// <summary>
	/// Caches, for each enum value, the categories given by its EnumSubCategoryOf attributes.
	/// </summary>
	public static class EnumSubCategoryExtension
    {
        private static Dictionary<Enum, List<Enum>> dicoEnumSubcategories = new Dictionary<Enum, List<Enum>>();
		
        /// <summary>
        /// Call this method before using the extention <see cref="IsSubCategoryOf(Enum, Enum)"/> to init the dico of sub categories.
        /// </summary>
        /// <param name="enumsType"><see cref="Type"/> - The types of the enum to use for the sub categories.</param>
        public static void InitEnumSubcategories(params Type[] enumsType)
        {
            // Runs only once: after the first call, later calls with other types add nothing.
            if (dicoEnumSubcategories.Keys.Count > 0)
                return;

            foreach (var type in enumsType)
            {
                // Types that are not enums are skipped.
                if (type.IsEnum)
                {
                    foreach (Enum v in Enum.GetValues(type))
                    {
                        var list = GetEnumParent(v);
                        // Values without the attribute get no entry, so IsSubCategoryOf returns
                        // false for them.
                        if (list.Count > 0)
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                var key = list[i];
                                if (dicoEnumSubcategories.ContainsKey(v))
                                {
                                    dicoEnumSubcategories[v].Add(key);
                                }
                                else
                                {
                                    dicoEnumSubcategories.Add(v, new List<Enum>() { { key } });
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if this Enum subCategory is a sub category of the Enum category, considering that <see cref="InitEnumSubcategories(Type[])"/> was already executed.
        /// </summary>
        /// <param name="subCategory"><see cref="Enum"/> - The sub category.</param>
        /// <param name="category"><see cref="Enum"/> - The category to compare with.</param>
        /// <returns><see cref="bool"/> - True if the Enum subCategory is a sub category of the Enum category.</returns>
        public static bool IsSubCategoryOf(this Enum subCategory, Enum category)
        {
            // False also comes back when the init has not run yet.
            if (!dicoEnumSubcategories.ContainsKey(subCategory))
                return false;

            return dicoEnumSubcategories[subCategory].Contains(category);
        }

        private static List<Enum> GetEnumParent(in Enum enumToTest)
        {
            // GetMember by name finds the field of the value; enum members that share one value
            // all resolve to the first name ToString gives.
            var memberInfo = enumToTest.GetType().GetMember(enumToTest.ToString());
            var toReturn = new List<Enum>();

            foreach (var att in memberInfo)
            {
                if (att.IsDefined(typeof(EnumSubCategoryOfAttribute)))
                {
                    var listAttributes = att.GetCustomAttributes(typeof(EnumSubCategoryOfAttribute)).Cast<EnumSubCategoryOfAttribute>().ToList();
                    if (listAttributes != null && listAttributes.Count > 0)
                    {
                        for (int i = 0; i < listAttributes.Count; i++)
                        {
                            // A category that was not an enum is stored as null and never matches.
                            toReturn.Add(listAttributes[i].Category);
                        }
                    }
                }
            }

            return toReturn;
        }
    }

    /// <summary>
    /// To use for enums only. A generated dictionary for every enums using this attribute will be created. For a given key, the dictionary
    /// store the enums the key belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class EnumSubCategoryOfAttribute : Attribute
    {
        public EnumSubCategoryOfAttribute(object category)
        {
            // Arguments that are not enums leave Category null.
            if (category is Enum enumCategory)
            {
                Category = enumCategory;
            }
        }

        [JetBrains.Annotations.CanBeNull]
        public Enum Category { get; }
    }
}
