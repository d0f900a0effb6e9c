using System.Linq;
using Abp.Application.Features;
using Abp.Localization;
using Abp.Localization.Sources;
using Abp.Runtime.Validation;
using Abp.UI.Inputs;

namespace Peltafen.Compliance.Features
{
    public static class FeatureExtensions
    {
        /// <summary>
        /// Invalid values give an empty string. Selection inputs give the selected item's localized
        /// display text, and any other input returns the value unchanged.
        /// </summary>
        public static string GetValueText(this Feature feature, string value, ILocalizationContext localizationContext)
        {
            var inputType = feature.InputType;
            if (!inputType.Validator.IsValid(value))
            {
                return string.Empty;
            }

            if (feature.InputType is ComboboxInputType selectableInputType)
            {
                var selectedItem = selectableInputType.ItemSource.Items.FirstOrDefault(item => item.Value == value);
                if (selectedItem == null)
                {
                    return string.Empty;
                }

                return selectedItem.DisplayText.Localize(localizationContext);
            }

            return value;
        }
    }
}
