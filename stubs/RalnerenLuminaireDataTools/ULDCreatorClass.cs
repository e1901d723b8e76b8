// Stands in for the design application's COM class that creates luminaire products, which is not
// here: it hands on to the suite's own UldCreator.
using LuminaireDataTools.Impl;

namespace Landeno.Ralneren.LuminaireDataTools
{
    public class ULDCreatorClass
    {
        /// <summary>
        /// The product read from a luminaire file (.ldt, .uld or .sld).
        /// </summary>
        public object CreateFromFile(string path) => UldCreator.DefaultInstance.CreateFromFile(path);
    }
}
