/*
 * Turns a data item's 3D model into a Model3D record. The item writes its model out, the bytes are
 * read back through a temporary file, and the format is chosen from text markers in the content.
 * Whether the record is M3D or M4D depends on the parent product, not on the item.
 */
using System.IO;
using Landeno.Ralneren.UldExtensions.DataTypes;
using Landeno.Ralneren.UnifiedLuminaireData;
using System.Text;

namespace Landeno.Ralneren.UldExtensions.DataItem
{
    public static class DataItemModelExtensions
    {
        public static Model3D GetModel3D(this IDataItemDisp8 dataItem)
        {
            // Items without a model are rejected here, before any temporary file is made.
            if (dataItem.HasModel3D() == 0)
            {
                throw new System.ArgumentException("3D model not found");
            }
            var model3DContent = dataItem.GetModel3DContent();
            // If the product carries its own model, every item's model is M4D. Only when the
            // product has none is it M3D and named after the item's file name.
            var modelType = dataItem.GetParentProduct().HasModel3D() == 0 ? DataTypes.ModelType.M3D : DataTypes.ModelType.M4D;

            return new Model3D
            {
                ModelSizeInBytes = model3DContent.Length,
                ModelType = modelType,
                ModelFileName = modelType  == DataTypes.ModelType.M3D ? dataItem.Model3DFilename : "unknown.m4d",
                ModelContent = model3DContent,
                ModelFormat = GetModelFileFormat(model3DContent),
                M3DPartName = dataItem.M3DName,
                DataItemIndex = dataItem.index,
                Position3D = dataItem.PositionM3D.ToDoubleArray(),
                Rotation3D = dataItem.RotationM3D.ToDoubleArray(),
                Size3D = dataItem.Size.ToDoubleArray(),
            };
        }

        /// <summary>
        /// SaveModel3D writes to a path, so the content goes through a temporary file that is
        /// deleted after it is read, or when saving or reading it fails.
        /// </summary>
        public static byte[] GetModel3DContent(this IDataItemDisp8 dataItem)
        {
            // GetTempFileName creates the file on disk. It sits outside the try, so a failure here
            // skips the delete.
            var tmpFilePath = Path.GetTempFileName();
            try
            {
                dataItem.SaveModel3D(tmpFilePath);
                return File.ReadAllBytes(tmpFilePath);
            }
            finally
            {
                File.Delete(tmpFilePath);
            }
        }
        
        public static DataTypes.ModelFormat GetModelFileFormat(this IDataItemDisp8 dataItem)
        {
            // Each call exports the model again through a temporary file; the byte[] overload
            // avoids that when the bytes are already at hand.
            return GetModelFileFormat(dataItem.GetModel3DContent());
        }

        public static DataTypes.ModelFormat GetModelFileFormat(byte[] modelContent)
        {
            // Only both markers together give SatVolume. Content with one marker, neither, or no
            // bytes falls to Huddle, so Unknown never comes from here.
            var text = Encoding.UTF8.GetString(modelContent);
            var isSat = text.Contains("RalneRen");
            var isACIS = text.Contains("ACIS");
            if (isSat && isACIS)
            {
                return DataTypes.ModelFormat.SatVolume;
            }

            return DataTypes.ModelFormat.Huddle;
        }
    }
}
