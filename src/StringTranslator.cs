/*
 * Looks up localized strings by key in the application's resources and returns the given text
 * itself when no string resource matches. TryGetString does the lookup, while GetString and the
 * Translate overloads wrap it. The prefixed Translate searches for prefix plus text and falls back
 * to the bare text. Any exception during lookup is caught and becomes the not-found result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace UHDBDCheckTool
{
    public class StringTranslator
    {

        public string Translate(string s)
        {
            return GetString(s);
        }

        public string Translate(string s, string SearchPrefix)
        {
            // A miss makes GetString return the prefixed key itself, which is how it is detected;
            // for example, prefix "Err_" and text "Open" with no resource returns "Open", not
            // "Err_Open".
            string translatedString = GetString(SearchPrefix + s);

            if (translatedString == (SearchPrefix + s))
            {
                translatedString = s;
            }
            return translatedString;	
        }

        public static string GetString(string s)
        {
            string rtn;
            TryGetString(s, out rtn);
            return rtn;
        }
        /// <summary>
        /// A null input throws inside the try and ends as a miss, with str set to null and false
        /// returned.
        /// </summary>
        public static bool TryGetString(string s, out string str)
        {
            try
            {
                string _s = s;
                // Trailing spaces are dropped from the lookup key only; for example, "Save  "
                // looks up "Save", but a miss still returns "Save  ".
                while (_s.EndsWith(" "))
                {
                    _s = _s.Remove(_s.Length - 1);
                }
                Application application = Application.Current;
                if (application == null)
                {
                    str = s;
                    return false;
                }
                else
                {
                    object obj = null;
                    try
                    {
                        if (application.Resources.Contains(_s))
                        {
                            obj = application.Resources[_s];
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    // A resource that exists but is not a string counts as a miss and returns the
                    // input, without the escape retry.
                    if (obj is string)
                    {
                        str = obj as string;
                        return true;
                    }
                    else
                    {
                        if (obj == null)
                        {
                            // Retries with control characters written as backslash escapes; for
                            // example, a key with a real line break is looked up with a literal
                            // backslash-n. Escapes in the found value are then turned back into
                            // real characters.
                            _s = _s.Replace("\n", "\\n");
                            _s = _s.Replace("\t", "\\t");
                            _s = _s.Replace("\r", "\\r");
                            try
                            {
                                if (application.Resources.Contains(_s))
                                {
                                    obj = application.Resources[_s];
                                }
                            }
                            catch (Exception ex)
                            {

                            }

                            if (obj is string)
                            {
                                str = obj as string;
                                str = str.Replace("\\n", "\n");
                                str = str.Replace("\\t", "\t");
                                str = str.Replace("\\r", "\r");
                                return true;
                            }
                        }
                        str = s;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                str = s;
                return false;
            }
        }
    }
}
