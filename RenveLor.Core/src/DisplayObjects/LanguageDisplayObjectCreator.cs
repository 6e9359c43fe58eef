/*
 * Turns culture names from LanguageManager.LanguageList into localized language labels. The base
 * creator builds the collection from that list.
 */
using System.Collections.ObjectModel;
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using Strings = RenveLor.Resources.Strings.Resources;

namespace RenveLor.Core.DisplayObjects
{
    public class LanguageDisplayObjectCreator : PropertyDisplayObjectCreator<string>
    {
        protected override string GetDisplayName(string modelValue)
        {
            // Only the first two characters are matched, so for example "pt-BR" and "pt-PT" both
            // give the Portuguese label. A value shorter than two characters makes Substring
            // throw. A prefix outside the nine listed throws NotImplementedException, so every
            // entry in LanguageList must match one of them.
            var name = modelValue.Substring(0, 2) switch
            {
                "de" => Strings.LABEL_LANGUAGE_GERMAN,
                "fr" => Strings.LABEL_LANGUAGE_FRENCH,
                "nl" => Strings.LABEL_LANGUAGE_DUTCH,
                "it" => Strings.LABEL_LANGUAGE_ITALIAN,
                "ja" => Strings.LABEL_LANGUAGE_JAPANESE,
                "es" => Strings.LABEL_LANGUAGE_SPANISH,
                "pt" => Strings.LABEL_LANGUAGE_PORTUGEUES,
                "ru" => Strings.LABEL_LANGUAGE_RUSSIAN,
                "en" => Strings.LABEL_LANGUAGE_ENGLISH,
                _ => throw new NotImplementedException()
            };

            return name;
        }

        public override ObservableCollection<PropertyDisplayObject<string>> CreatePropertyObservableCollection()
        {
            return CreatePropertyObservableCollection(LanguageManager.LanguageList);
        }
    }
}
