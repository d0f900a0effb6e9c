/*
 * Defines two features. The first is a maximum user count, entered as validated text and hidden
 * from the pricing table. The second is a chat switch shown as a checkbox and off by default.
 */
using System;
using Abp.Application.Features;
using Abp.Localization;
using Abp.Runtime.Validation;
using Abp.UI.Inputs;

namespace Peltafen.Compliance.Features
{
    public class AppFeatureProvider : FeatureProvider
    {
        public override void SetFeatures(IFeatureDefinitionContext context)
        {
            // Wraps a key as a localizable string from the app's own source, so display names are
            // resolved when they are shown.
            Func<string, ILocalizableString> L = value => new LocalizableString(value, ComplianceConsts.LocalizationSourceName);

            // Entered values must pass a numeric check from 0 to 1,000,000,000; the default "0"
            // means no limit.
            var maxUserCountFeature = context.Create(
                AppFeatures.MaxUserCount,
                defaultValue: "0",
                displayName: L("MaximumUserCount"),
                inputType: new SingleLineStringInputType(new NumericValueValidator(0, 1000000000))
            );
            // Attributes carry extra flags on the feature; this one keeps the user limit off the
            // pricing table.
            maxUserCountFeature.Attributes["IsVisibleOnPricingTable"] = false;
            
            context.Create(
                AppFeatures.ChatFeature,
                defaultValue: "false",
                displayName: L("ChatFeature"),
                inputType: new CheckboxInputType()
            );
        }
    }
}
