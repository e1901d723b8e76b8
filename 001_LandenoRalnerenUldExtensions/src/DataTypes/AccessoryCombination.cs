/*
 * Holds one accessory combination as stored in a product's user properties; AccessoryExtensions
 * serializes a list of these as JSON.
 */
using System;
using System.Runtime.Serialization;

namespace Landeno.Ralneren.UldExtensions.DataTypes
{
    [Serializable]
    [DataContract]
    public class AccessoryCombination
    {
        /// <summary>
        /// Each DataMember uses its property name as its JSON key. Renaming a property changes the
        /// key, and stored JSON with the old key no longer fills it on reading.
        /// </summary>
        [DataMember]
        public int CombinationId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Number { get; set; }
        [DataMember]
        public string AdditionalText1 { get; set; }
        [DataMember]
        public string AdditionalText2 { get; set; }
        [DataMember]
        public string AdditionalText3 { get; set; }
        [DataMember] 
        public string AdditionalText4 { get; set; }
        [DataMember]
        public string AdditionalText5 { get; set; }
        [DataMember]
        public string AdditionalText6 { get; set; }
        [DataMember]
        public string AdditionalText7 { get; set; }
        [DataMember]
        public string AdditionalText8 { get; set; }
        [DataMember]
        public string AdditionalText9 { get; set; }
        [DataMember]
        public string AdditionalText10 { get; set; }
    }
}
