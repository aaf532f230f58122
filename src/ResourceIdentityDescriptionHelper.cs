/*
 * Builds and checks resource identity descriptions. These are strings of parts joined by '$',
 * where each part is '~' with an ID or ID list, '#' with a name, or '^' with a regular expression.
 * The Get methods produce such strings from IDs and names. The Verify methods first check that a
 * string is well formed in single form (one ID or name per part, no empty parts, no pattern) or
 * multi form (ID lists, ranges, patterns and empty parts). They then match a single description
 * against a multi one, part by part at the same positions.
 */
namespace QuaroTec.NOP.UM
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Chris.Util;

    /// <summary>
    /// 资源标识描说助手器
    /// </summary>
    public class ResourceIdentityDescriptionHelper
    {
        /// <summary>
        /// 资源标识描述分割字符
        /// </summary>
        public static char PartSplitChar = '$';

        /// <summary>
        /// 资源标识标识分割字符
        /// </summary>
        public static char IDSplitChar = ',';

        /// <summary>
        /// 资源范围标识字符
        /// </summary>
        public static char IDRegionChar = '-';

        /// <summary>
        /// 资源标识描述前缀
        /// </summary>
        public class Prefix
        {
            /// <summary>
            /// 标识前缀
            /// </summary>
            public static char ID = '~';

            /// <summary>
            /// 名称前缀
            /// </summary>
            public static char Name = '#';

            /// <summary>
            /// 正则前缀
            /// </summary>
            public static char Regex = '^';
        }

        /// <summary>
        /// 获取资源标识描述
        /// </summary>
        /// <param name="resourceIdentitys"></param>
        /// <returns></returns>
        public static string GetResourceIdentityDescription(params object[] resourceIdentitys)
        {
            // A null or empty argument list yields null, as does any element that is neither an
            // int nor a string. Each int becomes an ID part and each string a name part, in
            // argument order. Example: (3, "disk") gives "~3" and "#disk", joined with
            // PartSplitChar.
            if (resourceIdentitys != null && resourceIdentitys.Length > 0)
            {
                List<string> singleResourceIdentityDescriptions = new List<string>();
                foreach (object resourceIdentity in resourceIdentitys)
                {
                    if (resourceIdentity is int)
                    {
                        singleResourceIdentityDescriptions.Add(GetResourceIdentityDescriptionID((int)resourceIdentity));
                    }
                    else if (resourceIdentity is string)
                    {
                        singleResourceIdentityDescriptions.Add(GetResourceIdentityDescriptionName((string)resourceIdentity));
                    }
                    else
                    {
                        // The whole call fails on the first unsupported element rather than
                        // skipping it; a null element lands here too, since null is neither int
                        // nor string.
                        return null;
                    }
                }
                return GetResourceIdentityDescription(singleResourceIdentityDescriptions);
            }
            return null;
        }

        /// <summary>
        /// 获取资源标识描述
        /// </summary>
        /// <param name="singleResourceIdentityDescriptions"></param>
        /// <returns></returns>
        public static string GetResourceIdentityDescription(List<string> singleResourceIdentityDescriptions)
        {
            // The parts are joined with PartSplitChar, the same character the Verify methods split
            // on.
            return StringHelper.Combind(PartSplitChar, singleResourceIdentityDescriptions);
        }

        /// <summary>
        /// 获取资源标识描述
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetResourceIdentityDescriptionID(int id)
        {
            // The leading empty string makes this string concatenation; without it, char plus int
            // is integer addition and yields a number instead of, for example, "~42".
            return "" + Prefix.ID + id;
        }

        /// <summary>
        /// 获取资源标识描述
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static string GetResourceIdentityDescriptionID(List<int> ids)
        {
            // Writes all IDs as one '~' part: ascending, with runs of three or more consecutive
            // IDs as "a-b", runs of one or two listed separately, and items separated by commas.
            if (ids != null && ids.Count > 0)
            {
                // Sorts the caller's list in place, so the caller sees its order changed.
                ids.Sort();
                string description = "" + Prefix.ID;
                for (int istart = 0; istart < ids.Count; )
                {
                    int iend;
                    for (iend = istart; iend < ids.Count; iend++)
                    {
                        // A run ends at iend when the next ID is more than one larger or iend is
                        // the last index. Example: sorted [1,2,3,5,7,8] closes runs at 3, 5 and 8,
                        // giving "1-3,", "5," and "7,8,". Equal neighbours stay in one run, so
                        // [2,2,2] becomes "2-2".
                        if ((iend < ids.Count - 1 && ids[iend] < ids[iend + 1] - 1) || iend == ids.Count - 1)
                        {
                            if (istart == iend)
                            {
                                description += (ids[istart] + ",");
                            }
                            else if (istart == iend - 1)
                            {
                                // A two-element run is written as two items, so 7 and 8 give
                                // "7,8," and not "7-8,".
                                description += (ids[istart] + ",");
                                description += (ids[iend] + ",");
                            }
                            else
                            {
                                description += (ids[istart] + "-" + ids[iend] + ",");
                            }
                            istart = iend + 1;
                            break;
                        }
                    }
                }
                // Drops the comma that every item appends, so the example ends as "~1-3,5,7,8".
                return description.Substring(0, description.Length - 1);
            }
            return null;
        }

        /// <summary>
        /// 获取资源标识描述
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetResourceIdentityDescriptionName(string name)
        {
            if (name != null)
            {
                // Char plus string is already string concatenation here; an empty name gives just
                // "#".
                return Prefix.Name + name;
            }
            return null;
        }

        /// <summary>
        /// 获取资源标识描述
        /// </summary>
        /// <param name="regex"></param>
        /// <returns></returns>
        public static string GetResourceIdentityDescriptionRegex(string regex)
        {
            if (regex != null)
            {
                // The '^' only marks the part as a pattern and is stripped before matching, so it
                // does not anchor the match.
                return Prefix.Regex + regex;
            }
            return null;
        }

        /// <summary>
        /// 校验资源对象标识描述
        /// </summary>
        /// <param name="resourceIdentityDescription"></param>
        /// <returns></returns>
        public static bool VerifySingleResourceIdentityDescription(string resourceIdentityDescription)
        {
            // In single form every part must be '~' with one integer or '#' with a name; empty
            // parts, ID lists, '^' parts and null all fail.
            return VerifyResourceIdentityDescription(resourceIdentityDescription, false);
        }

        /// <summary>
        /// 校验资源标识描述
        /// </summary>
        /// <param name="resourceIdentityDescription"></param>
        /// <returns></returns>
        public static bool VerifyMultiResourceIdentityDescription(string resourceIdentityDescription)
        {
            // Multi form also accepts empty parts, comma lists with "a-b" ranges, '^' parts and a
            // null description.
            return VerifyResourceIdentityDescription(resourceIdentityDescription, true);
        }

        /// <summary>
        /// 校验资源标识描述
        /// </summary>
        /// <param name="singleResourceIdentityDescription"></param>
        /// <param name="multiResourceIdentityDescription"></param>
        /// <returns></returns>
        public static bool VerifyResourceIdentityDescription(string singleResourceIdentityDescription, string multiResourceIdentityDescription)
        {
            // Both strings must validate and split into the same number of parts, and each single
            // part must match the multi part at its position. Example: "~7$#printer" against
            // "~1-5,7$^print" is true, because 7 is listed and "print" occurs in "printer".
            if (VerifySingleResourceIdentityDescription(singleResourceIdentityDescription)
                && VerifyMultiResourceIdentityDescription(multiResourceIdentityDescription))
            {
                List<string> singleOnePartResourceIdentityDescription = StringHelper.Split(PartSplitChar, singleResourceIdentityDescription);
                List<string> multiOnePartResourceIdentityDescription = StringHelper.Split(PartSplitChar, multiResourceIdentityDescription);
                // Parts pair by position, so a different part count is false even when every part
                // would match.
                if (singleOnePartResourceIdentityDescription.Count == multiOnePartResourceIdentityDescription.Count)
                {
                    for (int onePart = 0; onePart < singleOnePartResourceIdentityDescription.Count; onePart++)
                    {
                        if (!VerifyOnePartResourceIdentityDescription(singleOnePartResourceIdentityDescription[onePart],
                            multiOnePartResourceIdentityDescription[onePart]))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 校验资源标识描述
        /// </summary>
        /// <param name="resourceIdentityDescription"></param>
        /// <param name="isMultiple"></param>
        /// <returns></returns>
        private static bool VerifyResourceIdentityDescription(string resourceIdentityDescription, bool isMultiple)
        {
            if (resourceIdentityDescription == null)
            {
                // A missing description fails in single form and passes in multi form.
                return isMultiple;
            }
            List<string> onePartResourceIdentityDescription = StringHelper.Split(PartSplitChar, resourceIdentityDescription);
            foreach (string onePart in onePartResourceIdentityDescription)
            {
                if (!VerifyOnePartResourceIdentityDescription(onePart, isMultiple))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 校验资源项的标识描述
        /// </summary>
        /// <param name="onePartResourceIdentityDescription"></param>
        /// <param name="isMultiple"></param>
        /// <returns></returns>
        private static bool VerifyOnePartResourceIdentityDescription(string onePartResourceIdentityDescription, bool isMultiple)
        {
            // An empty part, as in "~1$$#a", passes only in multi form, where it later matches any
            // single part.
            if (onePartResourceIdentityDescription.Length == 0)
            {
                return isMultiple;
            }
            // The text after '~' must be one integer in single form or an ID list in multi form.
            if (onePartResourceIdentityDescription[0] == Prefix.ID)
            {
                //表示一个或多个Identity
                return VerifyResourceIdentityDescriptionID(onePartResourceIdentityDescription.Substring(1), isMultiple);
            }
            if (onePartResourceIdentityDescription[0] == Prefix.Name)
            {
                //name是非空字符串，校验前面这段是为了把空字符串给区分开
                return true;
            }
            if (onePartResourceIdentityDescription[0] == Prefix.Regex)
            {
                //允许是非法的正则表达式，如"^"
                return isMultiple;
            }
            // Any other first character is not a known prefix and fails in both forms.
            return false;
        }

        /// <summary>
        /// 校验资源标识描述
        /// </summary>
        /// <param name="resourceIdentityDescriptionID"></param>
        /// <param name="isMultiple"></param>
        /// <returns></returns>
        private static bool VerifyResourceIdentityDescriptionID(string resourceIdentityDescriptionID, bool isMultiple)
        {
            int id;
            if (isMultiple)
            {
                // Each comma item must be an integer or two integers around a dash. Example:
                // "-3--1" finds the dash at index 2, giving start "-3" and end "-1".
                string[] singleIDs = resourceIdentityDescriptionID.Split(IDSplitChar);
                foreach (string singleID in singleIDs)
                {
                    // The range dash is searched from the second character so a leading minus sign
                    // on a negative start ID is not taken as the range dash. An empty item is not
                    // searched and fails the parse below.
                    int indexRegion = singleID.Length > 0 ? singleID.IndexOf(IDRegionChar, 1) : -1;
                    string start = null;
                    string end = null;
                    if (indexRegion < 0)
                    {
                        start = singleID;
                    }
                    else if (indexRegion < singleID.Length - 1)
                    {
                        start = singleID.Substring(0, indexRegion).Trim();
                        end = singleID.Substring(indexRegion + 1).Trim();
                    }

                    // Start stays null when the dash is the last character, as in "5-", so such an
                    // item fails; TryParse also rejects empty and non-numeric text.
                    if (!(start != null && int.TryParse(start, out id) && (end == null || int.TryParse(end, out id))))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                // The whole remainder must be one integer, so "~1,2" or "~1-3" fails in single
                // form.
                return int.TryParse(resourceIdentityDescriptionID, out id);
            }
        }

        /// <summary>
        /// 校验资源项的标识描述
        /// </summary>
        /// <param name="singleOnePartResourceIdentityDescription"></param>
        /// <param name="multiOnePartResourceIdentityDescription"></param>
        /// <returns></returns>
        private static bool VerifyOnePartResourceIdentityDescription(string singleOnePartResourceIdentityDescription, string multiOnePartResourceIdentityDescription)
        {
            // An empty multi part matches any single part.
            if (multiOnePartResourceIdentityDescription.Length == 0)
            {
                return true;
            }
            // Indexing [0] on the single part relies on single validation having rejected empty
            // parts.
            if (singleOnePartResourceIdentityDescription[0] == Prefix.ID
                && multiOnePartResourceIdentityDescription[0] == Prefix.ID)
            {
                //表示一个或多个Identity
                return VerifyResourceIdentityDescriptionID(singleOnePartResourceIdentityDescription.Substring(1).Trim(),
                    multiOnePartResourceIdentityDescription.Substring(1).Trim());
            }
            // Names compare with ordinal, case-sensitive equality after the '#'.
            if (singleOnePartResourceIdentityDescription[0] == Prefix.Name
                && multiOnePartResourceIdentityDescription[0] == Prefix.Name)
            {
                //name是非空字符串，校验前面这段是为了把空字符串给区分开
                return singleOnePartResourceIdentityDescription.Substring(1) == multiOnePartResourceIdentityDescription.Substring(1);
            }
            if (singleOnePartResourceIdentityDescription[0] == Prefix.Name
                && multiOnePartResourceIdentityDescription[0] == Prefix.Regex)
            {
                //multi里的name是正则表达式
                // Validation lets an invalid pattern through, so it is taken as no match here.
                try
                {
                    // IsMatch searches anywhere in the name and the '^' prefix has been stripped,
                    // so "^er" matches "printer"; a start anchor needs a second caret, as in
                    // "^^print".
                    return Regex.IsMatch(singleOnePartResourceIdentityDescription.Substring(1), multiOnePartResourceIdentityDescription.Substring(1));
                }
                catch (System.ArgumentException)
                {
                    return false;
                }
            }
            // Other pairings, such as an ID against a name or against a pattern, never match.
            return false;
        }

        /// <summary>
        /// 校验资源标识描述
        /// </summary>
        /// <param name="singleResourceIdentityDescriptionID"></param>
        /// <param name="multiResourceIdentityDescriptionID"></param>
        /// <returns></returns>
        public static bool VerifyResourceIdentityDescriptionID(string singleResourceIdentityDescriptionID,
            string multiResourceIdentityDescriptionID)
        {
            // Expects validated text: int.Parse throws FormatException on non-numbers, and IndexOf
            // from index 1 throws on an empty item. Any matching item returns true at once; id 4
            // against "1-3,4" fails "1-3" and then equals "4".
            int id = int.Parse(singleResourceIdentityDescriptionID);
            string[] singleIDs = multiResourceIdentityDescriptionID.Split(IDSplitChar);
            foreach (string singleID in singleIDs)
            {
                // Searching from index 1 keeps a leading minus sign from being read as the range
                // dash, the same rule validation uses.
                int indexRegion = singleID.IndexOf(IDRegionChar, 1);
                if (indexRegion < 0)
                {
                    if (id == int.Parse(singleID))
                    {
                        return true;
                    }
                }
                else if (indexRegion < singleID.Length - 1)
                {
                    // Both ends are inclusive; a range whose start is above its end matches
                    // nothing.
                    if (int.Parse(singleID.Substring(0, indexRegion).Trim()) <= id
                        && id <= int.Parse(singleID.Substring(indexRegion + 1).Trim()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
