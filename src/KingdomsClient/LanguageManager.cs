/*
 * Tracks the current language, returns localized strings by enum ID or by name, and points the
 * sound engine at the matching audio language. One string table slot is kept per Language value,
 * but only the English table is filled here. Lookups fall back to that table whenever the current
 * language's slot is null. Changing Language runs the change callback and then resets the audio
 * language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class LanguageManager
    {
        public delegate void LanguageChangedCallback();

        private Language m_language;
        private readonly string[][] m_languageGameTextStrings;
        private readonly LanguageChangedCallback m_languageChangedCallback;

        public string LanguageCode
        {
            get
            {
                // Spanish maps to "SP" and any unlisted value to "EN".
                switch (m_language)
                {
                    case Language.English: return "EN";
                    case Language.French: return "FR";
                    case Language.German: return "DE";
                    case Language.Italian: return "IT";
                    case Language.Spanish: return "SP";
                    default: return "EN";
                }
            }
        }

        public LanguageManager(Language language, LanguageChangedCallback languageChangedCallback)
        {
            // Language is set before the callback field is assigned, so the callback never fires
            // during construction. SetAudioLanguage is called afterwards, so audio is set even
            // when the setter sees no change.
            Language = language;
            m_languageChangedCallback = languageChangedCallback;
            int stringTableCount = Enum.GetValues(typeof(Language)).Length;
            m_languageGameTextStrings = new string[stringTableCount][];
            // Only slot 0 is filled, so every other language reads English through the fallback
            // below.
            m_languageGameTextStrings[0] = LocalizedStringsEnglish.Strings;
            SetAudioLanguage();
        }

        public Language Language
        {
            get { return m_language; }
            set
            {
                if (value != m_language)
                {
                    m_language = value;
                    if (m_languageChangedCallback != null)
                    {
                        m_languageChangedCallback();
                    }
                    SetAudioLanguage();
                }
            }
        }

        public string GetLocalizedString(string stringIDName)
        {
            LocalizedStringID id = LocalizedStringID.None;

            // Work out the string ID.
            string modifiedStringIDName = stringIDName.Replace(' ', '_');

            string[] validStringNames = Enum.GetNames(typeof(LocalizedStringID));
            foreach (string validStringName in validStringNames)
            {
                if (validStringName.Equals(modifiedStringIDName, StringComparison.OrdinalIgnoreCase))
                {
                    id = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), validStringName);
                    break;
                }
            }
            return GetLocalizedString(id);
        }

        public string GetLocalizedString(LocalizedStringID stringID)
        {
            if (stringID == LocalizedStringID.None)
            {
                return string.Empty;
            }

            // GenderTranslation may swap in a different ID before the lookup.
            stringID = LocalizationHelpers.GenderTranslation(stringID);
            // The table is indexed by the enum's integer value, as is the string within it.
            string[] table = m_languageGameTextStrings[(int)Language] ?? m_languageGameTextStrings[0];
            string str = table[(int) stringID];
            // A null entry shows as "<Missing French>" (or the current language's name) in place
            // of the text.
            return str ?? "<Missing " + Language + ">";
        }

        private static Language GetLanguage(string languageName)
        {
            // Names must match exactly, including case; anything else gives Language.None.
            switch (languageName)
            {
                case "English": return Language.English;
                case "French": return Language.French;
                case "German": return Language.German;
                case "Italian": return Language.Italian;
                case "Spanish": return Language.Spanish;
                default: return Language.None;
            }
        }

        private static bool IsValidStringID(IEnumerable<string> validStringIDNames, string stringIDName)
        {
            foreach (string validStringIDName in validStringIDNames)
            {
                // The comparison is exact and case-sensitive, unlike the case-insensitive name
                // match in GetLocalizedString.
                if (stringIDName == validStringIDName)
                {
                    return true;
                }
            }
            return false;
        }
        
        private void SetAudioLanguage()
        {
            // Each call initialises the engine, sets the language, then loads the global banks.
            // Any language not listed, English included, uses the English(UK) setting.
            SoundEngine.Initialise();
            switch (m_language)
            {
                case Language.French: SoundEngine.SetCurrentLanguage("French(France)"); break;
                case Language.German: SoundEngine.SetCurrentLanguage("German"); break;
                case Language.Italian: SoundEngine.SetCurrentLanguage("Italian"); break;
                case Language.Spanish: SoundEngine.SetCurrentLanguage("Spanish(Spain)"); break;
                default: SoundEngine.SetCurrentLanguage("English(UK)"); break;
            }
            SoundEngine.LoadGlobalBanks();
        }
    }
}
