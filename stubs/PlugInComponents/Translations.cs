// Stands in for Landeno.PlugInComponents.Translations of the plug-in components library, which is
// not here: every label and unit that the suite names, in plain English.
namespace Landeno.PlugInComponents.Translations
{
    public static class Translations
    {
        public static string MountingPlace => "Mounting place";
        public static string MountingType => "Mounting type";
        public static string Dimensions => "Dimensions";
        public static string InstallationDimensions => "Installation dimensions";
        public static string Weight => "Weight";
        public static string Shape => "Shape";
        public static string Tiltable => "Tiltable";
        public static string Adjustability => "Adjustability";
        public static string LuminousFlux => "Luminous flux";
        public static string Power => "Power";
        public static string LuminousEfficacy => "Luminous efficacy";
        public static string NominalVoltage => "Nominal voltage";
        public static string ColourRenderingIndex => "Colour rendering index";
        public static string ColourTemperature => "Colour temperature";
        public static string LampType => "Lamp type";
        public static string Socket => "Socket";
        public static string NoSocket => "No socket";
        public static string NumberOfLamps => "Number of lamps";
        public static string LightDistribution => "Light distribution";
        public static string Controllability => "Controllability";
        public static string IpCode => "IP code";
        public static string Ip => "IP";
        public static string IkImpactProtectionRating => "IK impact protection rating";
        public static string Ik => "IK";
        public static string Labelling => "Labelling";
        public static string EmergencyLighting => "Emergency lighting";
        public static string EmergencyLightingOnly => "Emergency lighting only";
        public static string EmergencyLightingCombined => "Combined emergency lighting";
        public static string NoEmergencyLighting => "No emergency lighting";
        public static string EmergencyPowerSupply => "Emergency power supply";
        public static string MillimeterUnit => "mm";
        public static string KilogramUnit => "kg";
        public static string LuminousFluxUnit => "lm";
        public static string WattsUnit => "W";
        public static string LumenPerWattsUnit => "lm/W";
        public static string VoltUnit => "V";
        public static string KelvinUnit => "K";
    }
}
