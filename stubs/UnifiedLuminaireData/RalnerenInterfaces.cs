// Stands in for the design application's COM interfaces over a luminaire product, which are not
// here. The ULD model classes implement them, so one product object serves both. Indexed COM
// properties are lists; flags that COM gives as int answer 1 or 0.
using System;
using System.Collections.Generic;

namespace Landeno.Ralneren.UnifiedLuminaireData
{
    public interface IProductDisp6
    {
        int NrDataItems { get; }
        IReadOnlyList<object> DataItem { get; }

        /// <summary>
        /// 1 when the product has its own (M4D) model, else 0.
        /// </summary>
        int HasModel3D();

        /// <summary>
        /// The product's MountingType flags.
        /// </summary>
        int MountingType { get; }

        void AddUserProperty(string name, int index, string description, string value);

        /// <summary>
        /// Gives null description and value when there is no such property.
        /// </summary>
        void GetUserProperty(string name, int index, out string description, out string value);
    }

    public interface IDataItemDisp8
    {
        /// <summary>
        /// 1 when the item lies directly in a product, else 0.
        /// </summary>
        int IsProductChild { get; }
        object Product { get; }
        object DataItemParent { get; }
        int NrDataItems { get; }
        IReadOnlyList<object> DataItem { get; }
        int HasModel3D();
        void SaveModel3D(string path);
        string Model3DFilename { get; }
        string M3DName { get; }
        int index { get; }

        /// <summary>
        /// An object[] of doubles, as are RotationM3D and Size.
        /// </summary>
        object PositionM3D { get; }
        object RotationM3D { get; }
        object Size { get; }
        int NrLightEmittingObj { get; }
        IReadOnlyList<object> LightEmittingObj { get; }
        int NrEmergencyLightEmittingObj { get; }
        IReadOnlyList<object> EmergencyLightEmittingObj { get; }
    }

    public interface ILightEmittingObjDisp8
    {
    }

    [Flags]
    public enum MountingType
    {
    }
}
