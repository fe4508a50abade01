/*
 * Loads a CSV localization table into an id-to-text dictionary for one chosen language and serves
 * lookups through a lazily created shared instance. Init first picks the column via
 * InitializeLanguages, which parses the supported-language list once and then prefers a
 * PlayerPrefs value, then the device language, then English, writing any new choice back to
 * PlayerPrefs. Each table row then stores the text from that column, or its English text when the
 * cell is empty. Init must run before the indexer, which reads currentLanguageInfo. Lookups and
 * the static helpers lock on the instance, and right-to-left languages are converted through
 * RTLService when read.
 */
using RTL;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using GalraLio;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.View;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Data
{
    public class Loc
    {
        /// <summary>
        /// Created on first access by the instance getter.
        /// </summary>
        private static Loc _instance;
        public static Loc instance
        {
            get => _instance ?? ( _instance = new Loc() );
        }

        public LocalizationLanguageItem currentLanguageInfo { get; private set; }

        /// <summary>
        /// Keyed by the CSV id column. Init overwrites entries but never clears them, so ids
        /// missing from a later load keep their earlier text.
        /// </summary>
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>( textsDictReserve );
        private Parser Parser = new Parser();

        /// <summary>
        /// One row of the languages table, filled by Parser.ParseStringToObjects from
        /// LanguagesData.
        /// </summary>
        [SuppressMessage( "ReSharper", "InconsistentNaming" )]
        public class LocalizationLanguageItem
        {
            public string localizedName;
            public string iconId;
            public string languageId;
            public string localizationId;
        }
        /// <summary>
        /// Parsed only once per instance; later Init calls keep the existing array.
        /// </summary>
        public LocalizationLanguageItem[] allSupportedLanguages { get; private set; }

        /// <summary>
        /// Matched against languageId to decide whether text goes through RTL conversion.
        /// </summary>
        static IEnumerable<String> RightToLeftLanguages => new string[] { "Arabic" };

        /// <summary>
        /// This column must exist in the table, fills any empty cell, and is the last-resort
        /// language.
        /// </summary>
        private static readonly string fallbackLanguage = "English";
        private static readonly string PlayerPrefsLocalizationLanguage = "LocalizationLanguage";
        /// <summary>
        /// Format for missing text: for example, the id shop_title gives "[shop_title]".
        /// </summary>
        private static readonly string NotFoundValueMask = "[{0}]";
        private static readonly int textsDictReserve = 1024;
        public Loc()
        {

        }

        /// <summary>
        /// Merges the table into texts under the instance lock. The id-column and fallback-column
        /// checks run inside the row loop, so a failure returns from Init at once, and rows already
        /// stored stay in place.
        /// </summary>
        public void Init( ILocalizationDataProvider dataProvider )
        {
            lock (this)
            {
                string lang = InitializeLanguages( dataProvider );

                // Each CsvData here acts as one row: its Keys give the header names, and its
                // indexers give that row's cells.
                foreach (CsvData csv in Parser.ParseString( dataProvider.LocalizationData, false ))
                {
                    int localeIndex = 1;

                    string[] headers = csv.Keys.ToArray();
                    int idIndex = Array.IndexOf( headers, "id" );
                    if (idIndex < 0)
                    {
                        Debug.LogError( "Cannot find 'id' field in localization table. Load of localization data canceled!" );
                        return;
                    }

                    // A missing fallback column aborts the load, because the value step below
                    // reads csv[fallbackLanguage] whenever the chosen cell is empty.
                    if (fallbackLanguage != string.Empty && Array.IndexOf( headers, fallbackLanguage ) < 0)
                    {
                        Debug.LogErrorFormat( "Cannot find '{0}' field for fallback language in localization table. Load of localization data canceled!", fallbackLanguage );
                        return;
                    }

                    // A missing column for the chosen language only warns; localeIndex stays at
                    // -1, and every row then takes its fallback text.
                    localeIndex = Array.IndexOf( headers, lang );
                    if (localeIndex < 0)
                    {
                        Debug.LogWarningFormat( "Cannot find '{0}' field for current language in localization table. Fallback language will be used!", lang );
                    }


                    string id = csv[idIndex];
                    // Rows without an id are skipped instead of being stored under an empty key.
                    if (string.IsNullOrEmpty( id ))
                    {
                        Debug.LogWarning( "Row with empty id is found in localization table. Ignored." );
                        continue;

                    }

                    // Example: if the chosen column is German and a row's German cell is empty,
                    // its English cell is stored; if that is null too, an empty string is stored.
                    string value = localeIndex >= 0 ? csv[localeIndex] : null;
                    if (string.IsNullOrEmpty( value ))
                        value = csv[fallbackLanguage] ?? string.Empty;

                    // Uses assignment rather than Add, so a repeated id keeps the last row's text
                    // without throwing.
                    texts[id] = value;
                }
            }
        }

        [System.Diagnostics.Conditional( "DEBUG" )]
        private void DebugWarningIfDuplicate( string id )
        {
            if (texts.ContainsKey( id ))
                Debug.LogWarningFormat( "Localization already exists text for key {0}. Will be overriden with a new value!", id );
        }

        /// <summary>
        /// Returns the stored text after RTL handling for the current language. A null, empty or
        /// unknown id logs a warning and returns the bracketed id, and a null id gives "[]".
        /// </summary>
        public string this[string id]
        {
            get
            {
                lock (this)
                {
                    if (!string.IsNullOrEmpty( id ) && texts.TryGetValue( id, out var text ))
                        return GetModifierLocalisationText( text, currentLanguageInfo.languageId );
                    else
                        Debug.LogWarningFormat( "Cannot find localization for key: '{0}'", id );
                }

                return string.Format( NotFoundValueMask, id );
            }
        }


        /// <summary>
        /// The choice is made by languageId; any language not in RightToLeftLanguages returns the
        /// text unchanged.
        /// </summary>
        string GetModifierLocalisationText( string text , string languageId)
        {

            if (RightToLeftLanguages.Contains( languageId ))
            {
                return RTL.RTLService.Convert( text, NumberFormat.KEEP, ConvertDirection.HEBREW_TO_ARABIC );
            }

            return text;
        }

        /// <summary>
        /// Applies the same RTL handling to a language's display name, using that item's own
        /// languageId rather than the current language.
        /// </summary>
        public string GetLocalisationLanguageName( LocalizationLanguageItem item )
        {
            return GetModifierLocalisationText( item.localizedName, item.languageId );
        }

     

        /// <summary>
        /// Stores the id first so that InitializeLanguages, called through Init, finds it in
        /// PlayerPrefs. There it must match some languageId; otherwise system-language selection
        /// runs and overwrites the stored value.
        /// </summary>
        public void SetLanguage( string localizationId, ILocalizationDataProvider dataProvider )
        {
            PlayerPrefs.SetString( PlayerPrefsLocalizationLanguage,localizationId );
            Init( dataProvider );
        }
        #region static members
        static public string Get( string id )
        {
            return instance[id];
        }

        /// <summary>
        /// Checks raw keys only; unlike the indexer, it logs nothing for a missing id.
        /// </summary>
        static public bool Exists( string id )
        {
            lock (instance)
            {
                return instance.texts.ContainsKey( id );
            }
        }

        static public int CountWithPrefix( string idPrefix )
        {
            lock (instance)
            {
                return instance.texts.Keys.Count( id => id.StartsWith( idPrefix ) );
            }
        }

        /// <summary>
        /// Filters by key prefix but sorts by text value, so idx counts through values in sort
        /// order. Example: tip_a = "Run" and tip_b = "Lift" give "Lift" for idx 0. The text is
        /// returned without RTL conversion.
        /// </summary>
        static public string GetWithPrefix( string idPrefix, int idx )
        {
            lock (instance)
            {
                var str = instance.texts
                .Where( pair => pair.Key.StartsWith( idPrefix ) )
                .Select( pair => pair.Value )
                .OrderBy( value => value )
                .ElementAtOrDefault( idx );
                return str != null && str != String.Empty ? str : String.Format( NotFoundValueMask, str );
            }
        }

        /// <summary>
        /// Formats the localized text with args; for example, "Level {0}" with 5 gives "Level 5". A
        /// bad placeholder gives "[FormatError:id]", and any other exception gives the bracketed
        /// id.
        /// </summary>
        static public string Get( string id, params object[] args )
        {
            try
            {
                return string.Format( instance[id], args );
            }
            catch (FormatException)
            {
                return string.Format( "[FormatError:{0}]", id );
            }
            catch (Exception)
            {
                return string.Format( NotFoundValueMask, id );
            }
        }

        /// <summary>
        /// Time formatting is handed to PrintHelper; no table lookup happens here.
        /// </summary>
        static public string Get( TimeSpan timeSpan )
        {
            return PrintHelper.GetTimeString( timeSpan );
        }

        #endregion


        /// <summary>
        /// Returns the CSV column name that Init reads and sets currentLanguageInfo. A parse
        /// exception is logged, and the list is replaced by a single English entry.
        /// </summary>
        string InitializeLanguages( ILocalizationDataProvider dataProvider )
        {
            try
            {
                if (allSupportedLanguages == null)
                {
                    allSupportedLanguages = Parser.ParseStringToObjects<LocalizationLanguageItem>( dataProvider.LanguagesData ).ToArray();
                }
            }
            catch (Exception e)
            {
                Debug.LogException( e );
            }
            //if fail to load languages list for some reason
            if (allSupportedLanguages == null)
            {
                // A single English entry, so the localizationId lookups below still find the
                // fallback language.
                allSupportedLanguages = new[]
                {
                    new LocalizationLanguageItem(){ localizedName = "English" ,iconId = "Icon_lang_English", languageId = "English",localizationId = "English"}
                };
            }

            if (PlayerPrefs.HasKey( PlayerPrefsLocalizationLanguage ))
            {
                var restoredLang = PlayerPrefs.GetString( PlayerPrefsLocalizationLanguage );

                // The stored value is matched by languageId here but looked up by localizationId
                // on the next line; entries whose two ids are equal, like the built-in English
                // one, resolve to the same item.
                if (allSupportedLanguages.Any( i => i.languageId == restoredLang ))
                {
                    Debug.LogFormat( "Localization language restored from PlayerPrefs, language is {0}",restoredLang );
                    currentLanguageInfo = allSupportedLanguages.FirstOrDefault( i => i.localizationId == restoredLang );
                    return restoredLang;
                }

               
            }
            var lang = fallbackLanguage;

            // Application.systemLanguage.ToString() gives the enum member name; for example,
            // SystemLanguage.French becomes "French", which is compared with languageId.
            var systemLanuageLocalization = allSupportedLanguages.FirstOrDefault( l => l.languageId == Application.systemLanguage.ToString() );
            if (systemLanuageLocalization == null)
            {
                Debug.LogWarningFormat( "Can't find localization language for system language '{0}', set default '{1}'.", Application.systemLanguage, fallbackLanguage );
            }
            else
            {
                lang = systemLanuageLocalization.localizationId;
            }

            Debug.LogFormat( "Can't find stored localization language data, selected new '{0}' language", lang );

            // Persisting the choice makes the next launch take the restore branch above.
            PlayerPrefs.SetString( PlayerPrefsLocalizationLanguage, lang );

            // If no entry has the chosen localizationId, the English entry is used;
            // currentLanguageInfo stays null only when that entry is missing too.
            var currentInfo = allSupportedLanguages.FirstOrDefault( i => i.localizationId == lang );
            if (currentInfo == null)
            {
                currentInfo = allSupportedLanguages.FirstOrDefault( i => i.localizationId == fallbackLanguage );
            }
            currentLanguageInfo = currentInfo;

            return lang;
        }
    }
}
