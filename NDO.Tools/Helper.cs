/*
 * Name-casing and affix helpers that the generator helpers build identifiers from.
 */
using System;
using System.Collections.Generic;

namespace NDO.Tools
{
    public class Helper
    {
        public string LowerNameForFirstCharacter(string name)
        {
            if (name == null || name.Trim() == "")
            {
                return null;
            }
            // Lowers only the first character, so "UserName" gives "userName"; null or
            // whitespace-only input gives null.
            return name[0].ToString().ToLower() + name.Remove(0, 1);
        }

        public string UpperNameForFirstCharacter(string name)
        {
            if (name == null || name.Trim() == "")
            {
                return null;
            }
            return name[0].ToString().ToUpper() + name.Remove(0, 1);
        }

        /// <summary>
        /// 使用前缀
        /// </summary>
        public string Prefix(string name, string prefix)
        {
            // Any non-null prefix, even an empty one, applies and capitalizes the name: ("name",
            // "get") gives "getName".
            if (prefix != null)
            {
                return prefix + UpperNameForFirstCharacter(name);
            }
            return name;
        }

        /// <summary>
        /// 使用后缀
        /// </summary>
        public string Suffix(string name, string suffix)
        {
            // Unlike Prefix, a blank suffix is ignored and the name keeps its case: ("user",
            // "info") gives "userInfo".
            if (suffix != null && suffix.Trim() != "")
            {
                return name + UpperNameForFirstCharacter(suffix);
            }
            return name;
        }

        /// <summary>
        /// 前缀和后缀
        /// </summary>
        public string PrefixAndSuffix(string name, string prefix, string suffix)
        {
            // Prefix first, then suffix: ("name", "get", "info") gives "getNameInfo".
            return Suffix(Prefix(name, prefix), suffix);
        }
    }





}
