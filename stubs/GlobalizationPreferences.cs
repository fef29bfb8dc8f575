// Stand-in for the Windows Runtime API Windows.System.UserProfile.GlobalizationPreferences,
// which Mono has not. Languages are read from the LANGUAGE environment variable, as gettext
// reads it, else from the current UI culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        /// <summary>
        /// The user's preferred languages as language tags, first-preferred first.
        /// </summary>
        public static IReadOnlyList<string> Languages
        {
            get
            {
                string language = Environment.GetEnvironmentVariable("LANGUAGE");
                if (!string.IsNullOrEmpty(language))
                {
                    return language.Split(':').Where(l => l != "").Select(l => l.Replace('_', '-')).ToList();
                }
                string ui = CultureInfo.CurrentUICulture.Name;
                return ui == "" ? new List<string>() : new List<string> { ui };
            }
        }
    }
}
