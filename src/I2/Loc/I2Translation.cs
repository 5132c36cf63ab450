/*
 * Localization types: spreadsheet update modes, term asset kinds, a serializable translation
 * request holding source text and per-language results, and translation flags.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
    public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms }
    public enum eTermType { Text, Font, Texture, AudioClip, GameObject, Sprite, Material, Object}

    [Serializable]
    public struct TranslationRequest
    {
        public string    Term;

        public string    Text;

        public string    LanguageCode;

        public string[]  TargetLanguagesCode;

        public string[]  Results;
    }

    [Flags]
    public enum TranslationFlag : byte
    {
        AutoTranslated_Normal   =1,
        AutoTranslated_Touch    =2,
        /// <summary>
        /// 255 sets every bit, so it includes both flags above.
        /// </summary>
        AutoTranslated_All      =255
    };

}
