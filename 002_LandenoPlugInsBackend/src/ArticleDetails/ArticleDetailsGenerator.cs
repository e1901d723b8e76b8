/*
 * Builds a map from display labels to formatted text describing one lighting article.
 * GetArticleDetails creates a single dictionary and passes it through seven loaders in a fixed
 * sequence. Each loader reads Article properties, skips values that are empty, zero or missing,
 * and adds text with labels and units taken from Translations. Rows are added with Dictionary.Add,
 * so every label used must be distinct, including the two group display names passed in, or Add
 * throws.
 */
using System.Collections.Generic;
using System.Linq;
using Landeno.PlugInComponents.Model;
using Landeno.PlugInComponents.Translations;

namespace Landeno.PlugIns.Backend.ArticleDetails
{
    public class ArticleDetailsGenerator
    {
        /// <summary>
        /// The caller supplies the labels for the two group rows. All other labels come from
        /// Translations.
        /// </summary>
        public Dictionary<string, string> GetArticleDetails(Article article, string group1DisplayName, string group2DisplayName)
        {
            Dictionary<string, string> details = new Dictionary<string, string>();
            LoadGroupInfos(details, article, group1DisplayName, group2DisplayName);
            LoadMountingAndCaseInformation(details, article);
            LoadTechnicalInfos(details, article);
            LoadLampInfos(details, article);
            LoadAdditionalDcs(details, article);
            LoadSafetyInfo(details, article);
            LoadEmergencyInfo(details, article);

            return details;
        }

        private void LoadGroupInfos(Dictionary<string, string> details, Article article, string group1DisplayName, string group2DisplayName)
        {
            // Indexing Groups with "Group1" and "Group2" requires both keys to exist. Repeated
            // element names are shown only once.
            if (article.Groups["Group1"].Elements.Any())
            {
                details.Add(group1DisplayName, string.Join(", ", article.Groups["Group1"].Elements.Select(e => e.Value.Name).Distinct()));
            }
            if (article.Groups["Group2"].Elements.Any())
            {
                details.Add(group2DisplayName, string.Join(", ", article.Groups["Group2"].Elements.Select(e => e.Value.Name).Distinct()));
            }
        }

        private void LoadMountingAndCaseInformation(Dictionary<string, string> details, Article article)
        {
            if (article.DCMountingPlace.Any())
            {
                details.Add(Translations.MountingPlace, string.Join(", ", article.DCMountingPlace.Select(x => x.Value)));
            }

            // First() requires at least one entry in MountingTypes, even when the mounting type
            // text turns out to be blank.
            if(!string.IsNullOrWhiteSpace(article.MountingTypes.First().MountingType))
            {
                details.Add(Translations.MountingType, article.MountingTypes.First().MountingType);
            }

            string dimensions = GetDimensions(article);
            if (!string.IsNullOrWhiteSpace(dimensions))
            {
                details.Add(Translations.Dimensions, dimensions);
            }

            string installationDimensions = GetInstallationDimensions(article);
            if (!string.IsNullOrWhiteSpace(installationDimensions))
            {
                details.Add(Translations.InstallationDimensions, installationDimensions);
            }

            if (article.Weight > 0)
            {
                // The 0.## format drops trailing zeros, so 1.50 prints as "1.5" and 2.0 prints as
                // "2".
                details.Add(Translations.Weight, $"{article.Weight:0.##} {Translations.KilogramUnit}");
            }

            if (article.DCShape.Any())
            {
                // Only the first shape is shown, even when there are several.
                details.Add(Translations.Shape, article.DCShape.First().Value);
            }

            // A tiltable article with a zero angle gets no row.
            if (article.Tiltable && article.MaxTiltAngle > 0)
            {
                details.Add(Translations.Tiltable, $"{article.MaxTiltAngle:0.##}°");
            }

            if (article.DCAdjustability.Any())
            {
                details.Add(Translations.Adjustability, string.Join(", ", article.DCAdjustability.Select(x => x.Value)));
            }
        }

        private void LoadTechnicalInfos(Dictionary<string, string> details, Article article)
        {
            if (article.TotalFlux > 0)
            {
                // F0 rounds to a whole number, so 1249.6 prints as "1250".
                details.Add(Translations.LuminousFlux, $"{article.TotalFlux:F0} {Translations.LuminousFluxUnit}");
            }

            if (article.Power > 0)
            {
                details.Add(Translations.Power, $"{article.Power:0.##} {Translations.WattsUnit}");
            }

            // The Power > 0 check also protects CalculateEfficacy from dividing by zero.
            if (article.Power > 0)
            {
                details.Add(Translations.LuminousEfficacy, CalculateEfficacy(article.Flux, article.Power) + " " + Translations.LumenPerWattsUnit);
            }

            // The value is lowercased and stripped of "v" before it is compared, so "0V" and "0 v"
            // are both treated as no voltage. For "230V" the row reads "230" followed by VoltUnit.
            if (!string.IsNullOrWhiteSpace(article.NominalVoltage) && !article.NominalVoltage.ToLower().Replace("v", "").Trim().Equals("0"))
            {
                details.Add(Translations.NominalVoltage, article.NominalVoltage.ToLower().Replace("v", "") + " " + Translations.VoltUnit);
            }
        }

        private void LoadLampInfos(Dictionary<string, string> details, Article article)
        {
            // Articles without lamps get no lamp rows at all, including the lamp count.
            if (!article.Lamps.Any()) return;
            var lamps = article.Lamps;

            // The colour rendering index comes from the default equipment's lamp, not from
            // article.Lamps.
            var defaultEquipmentLamp = GetDefaultEquipmentLamp(article);
            if (defaultEquipmentLamp.ColorIndex > 0)
            {
                details.Add(Translations.ColourRenderingIndex, defaultEquipmentLamp.ColorIndex.ToString());
            }

            string cct = GetCct(article);
            if (!string.IsNullOrWhiteSpace(cct))
            {
                details.Add(Translations.ColourTemperature, cct + " " + Translations.KelvinUnit);
            }

            if (lamps.Select(l => l.DCLampType).Any(t => !string.IsNullOrWhiteSpace(t)))
            {
                details.Add(Translations.LampType, string.Join(", ", lamps.Select(l => l.DCLampType).Distinct()));
            }

            if (lamps.Select(l => l.Socket).Any(s => s != null))
            {
                // The socket row is left out only when there is exactly one lamp and its socket
                // equals Translations.NoSocket. With more lamps, every distinct socket value is
                // listed.
                if (lamps.Select(l => l.Socket).Count() != 1
                    || !lamps.Select(l => l.Socket).First().Equals(Translations.NoSocket))
                {
                    details.Add(Translations.Socket, string.Join(", ", lamps.Select(l => l.Socket).Distinct()));
                }
            }

            // This counts every lamp, not distinct types.
            details.Add(Translations.NumberOfLamps, lamps.Count.ToString());
        }

        /// <summary>
        /// Prefers the equipment whose SortNo is 0 and otherwise falls back to the first equipment,
        /// then takes that equipment's first lamp. It needs at least one equipment, and the chosen
        /// equipment must have a lamp.
        /// </summary>
        private Lamp GetDefaultEquipmentLamp(Article article)
        {
            if (article.Equipments.Any(e => e.SortNo == 0))
            {
                return article.Equipments.First(e => e.SortNo == 0).Lamps.First();
            }
            return article.Equipments.First().Lamps.First();
        }
       
        private void LoadAdditionalDcs(Dictionary<string, string> details, Article article)
        {
            if (article.DCLightDistribution.Any(l => l != null))
            {
                details.Add(Translations.LightDistribution, string.Join(", ", article.DCLightDistribution.Select(x => x.Value)));
            }

            if (article.DCControlable.Any())
            {
                details.Add(Translations.Controllability, string.Join(", ", article.DCControlable.Select(x => x.Value)));
            }
        }

        private void LoadSafetyInfo(Dictionary<string, string> details, Article article)
        {
            if (article.DCProtection.Any())
            {
                // Any "ip" prefix is removed in any case before Translations.Ip is prepended, so
                // "IP65" and "65" both become Ip + "65".
                details.Add(Translations.IpCode, Translations.Ip + article.DCProtection.First().Value.ToLower().Replace("ip", "").Trim());
            }

            if (!string.IsNullOrWhiteSpace(article.IkRating))
            {
                // Any "ik" prefix is stripped the same way as the IP code, so "IK08" yields Ik +
                // "08".
                details.Add(Translations.IkImpactProtectionRating, Translations.Ik + article.IkRating.ToLower().Replace("ik", "").Trim());
            }

            if (article.LSLabel.Any())
            {
                details.Add(Translations.Labelling, string.Join(", ", article.LSLabel.Select(l => l.Value)));
            }
        }

        private void LoadEmergencyInfo(Dictionary<string, string> details, Article article)
        {
            // An article with no Leos has no emergency lighting.
            if (article.Leos.Any() && article.Leos.All(l => l.IsEmergency))
            {
                // When every Leo is emergency lighting, the row says emergency only. When only
                // some are, it says combined.
                details.Add(Translations.EmergencyLighting, Translations.EmergencyLightingOnly);
            }
            else if (article.Leos.Any(l => l.IsEmergency))
            {
                details.Add(Translations.EmergencyLighting, Translations.EmergencyLightingCombined);
            }
            else
            {
                // An emergency-lighting row is added on every path, so this label is always
                // present in the result.
                details.Add(Translations.EmergencyLighting, Translations.NoEmergencyLighting);
            }

            if (article.EmergencyPowerSupply.Any())
            {
                details.Add(Translations.EmergencyPowerSupply, string.Join(", ", article.EmergencyPowerSupply));
            }
        }

       /// <summary>
       /// A cylinder needs a positive Height × Diameter, and a block needs a positive Height ×
       /// Length × Width. When both hold, the cylinder form wins. When neither holds, the
       /// preformatted text is used instead.
       /// </summary>
       internal string GetDimensions(Article article)
        {
            bool isCylinder = article.Height * article.Diameter > 0;
            bool isBlock = (article.Height * article.Length * article.Width) > 0;
            if (isCylinder || isBlock)
            {
                return FormatDimensions(article, isCylinder);
            }

            return GetPreformatedDimensions(article);
        }

        private string FormatDimensions(Article article, bool isCylinder)
        {
            string dimensions;
            if (isCylinder)
            {
                // Each value is multiplied by 1000 and printed with no decimals, and the diameter
                // fills both of the first two places. Diameter 0.12 and Height 0.08 give
                // "120x120x80" followed by MillimeterUnit.
                dimensions = $"{article.Diameter * 1000:F0}x{article.Diameter * 1000:F0}x{article.Height * 1000:F0} {Translations.MillimeterUnit}";
            }
            else
            {
                dimensions = $"{article.Length * 1000:F0}x{article.Width * 1000:F0}x{article.Height * 1000:F0} {Translations.MillimeterUnit}";
            }

            return dimensions;
        }

        private string GetPreformatedDimensions(Article article)
        {
            bool hasPreformatedDimensions = !string.IsNullOrWhiteSpace(article.FirstDataItemWithLeoSizeInMillimeter);
            // The preformatted size is used only when the article has exactly one data item.
            if (article.NrDataItems == 1 && hasPreformatedDimensions)
            {
                return article.FirstDataItemWithLeoSizeInMillimeter + " " + Translations.MillimeterUnit;
            }

            return string.Empty;
        }

        private string GetInstallationDimensions(Article article)
        {
            // Diameter-based installation sizes take precedence over length-by-width ones. Both
            // forms need a positive depth.
            if (article.InstallationDiameter > 0 && article.InstallationDepth > 0)
            {
                return $"{article.InstallationDiameter * 1000:F0}x{article.InstallationDiameter * 1000:F0}x{article.InstallationDepth * 1000:F0} {Translations.MillimeterUnit}";
            }
            else if (article.InstallationLength > 0 && article.InstallationWidth > 0 && article.InstallationDepth > 0)
            {
                return $"{article.InstallationLength * 1000:F0}x{article.InstallationWidth * 1000:F0}x{article.InstallationDepth * 1000:F0} {Translations.MillimeterUnit}";

            }

            return string.Empty;
        }

        internal string CalculateEfficacy(double flux, double power)
        {
            // The result is rounded to one decimal and formatted with the invariant culture, so it
            // always uses a dot. For example, 1250 lm at 13 W is 96.153…, which prints as "96.2".
            return System.Math.Round(flux / power, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        internal string GetCct(Article article)
        {
            // The null-conditional chain returns empty rather than throwing when equipments or
            // lamps are missing. The value itself is then read through GetDefaultEquipmentLamp,
            // which may pick a different equipment than the first one.
            if (article?.Equipments?.FirstOrDefault()?.Lamps?.Any() == true)
            {
                string cct = GetDefaultEquipmentLamp(article).ColorTemperature;
                // Only a positive whole number is accepted, so text such as "3000K" or "0" yields
                // an empty string.
                if (int.TryParse(cct, out int result) && result > 0)
                {
                    return cct;
                }
            }

            return string.Empty;
        }
    }
}
