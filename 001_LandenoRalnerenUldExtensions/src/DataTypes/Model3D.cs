/*
 * A plain record of one exported 3D model and its data item's placement. GetModel3D fills it, and
 * ToString prints each property on its own line.
 */
namespace Landeno.Ralneren.UldExtensions.DataTypes
{
    public enum ModelFormat
    {
        Huddle,
        /// <summary>
        /// Returned only when the content contains both text markers checked in GetModelFileFormat;
        /// Huddle is the fallback.
        /// </summary>
        SatVolume,
        Unknown
    }

    public enum ModelType
    {
        /// <summary>
        /// M4D is chosen when the parent product has its own model, and M3D otherwise.
        /// </summary>
        M3D,
        M4D
    }

    public class Model3D
    {
        public string ModelFileName { get; set; }
        /// <summary>
        /// Equals the byte length of ModelContent as read from the temporary file.
        /// </summary>
        public long ModelSizeInBytes { get; set; }
        public byte[] ModelContent { get; set; }
        public ModelType ModelType { get; set; }
        public ModelFormat ModelFormat { get; set; }
        public string M3DPartName { get; set; }
        public int DataItemIndex { get; set; }
        public double[] Size3D { get; set; }
        public double[] Rotation3D { get; set; }
        public double[] Position3D { get; set; }

        public override string ToString()
        {
            return $"ModelFileName: {ModelFileName}, \n" +
                   $"{nameof(ModelSizeInBytes)}: {ModelSizeInBytes}, \n" +
                   $"{nameof(ModelType)}: {ModelType}, \n" +
                   $"{nameof(ModelFormat)}: {ModelFormat}, \n" +
                   $"M3DPartName: {M3DPartName}, \n" +
                   $"{nameof(DataItemIndex)}: {DataItemIndex}, \n" +
                   $"{nameof(Size3D)}: {Size3D}, \n" +
                   $"{nameof(Rotation3D)}: {Rotation3D}, \n" +
                   $"{nameof(Position3D)}: {Position3D}";
        }
    }
}
