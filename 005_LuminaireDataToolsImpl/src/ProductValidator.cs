/*
 * Decides whether a luminaire product may be dispatched. Products whose creator flag is one of
 * four import sources are accepted at once. Every other product has its manufacturer name
 * normalised by the plugin helper and is then checked with up to two request/reply exchanges over
 * the framework: first that the manufacturer is valid, then that it carries the OfferULD feature
 * flag. Both checks find the manufacturer in the reply by ordinal, case-sensitive name comparison.
 */
using System;
using System.Linq;
using DcfCommunication;
using DcfCommunication.Abstracts;
using LuminaireDataTools.Abstracts;
using UnifiedLuminaireDataTools.Abstract;

namespace LuminaireDataTools.Impl
{
    public sealed class ProductValidator : IProductValidator
    {
        private readonly IDcfFramework _framework;
        private readonly IPluginHelper _pluginHelper;
        /// <summary>
        /// True only when the parameterless constructor created the framework itself, in which case
        /// Dispose and the finalizer dispose it; an injected framework stays with whoever passed it
        /// in.
        /// </summary>
        private readonly bool _shouldDispose;

        private static IProductValidator _defaultInstance;

        /// <summary>
        /// Built on first access from the shared framework and plugin helper through the injecting
        /// constructor, so _shouldDispose is false and disposing it leaves those shared instances
        /// alone.
        /// </summary>
        public static IProductValidator DefaultInstance => _defaultInstance
                                                           ?? (_defaultInstance = new ProductValidator(DcfFramework.DefaultInstance, PluginHelper.DefaultInstance));

        public ProductValidator()
            : this(new DcfFramework(), new PluginHelper()) => _shouldDispose = true;

        public ProductValidator(IDcfFramework framework, IPluginHelper pluginHelper)
        {
            _framework = framework;
            _pluginHelper = pluginHelper;
            _shouldDispose = false;
        }

        public bool IsProductValid(IUldProduct uldProduct)
        {
            // Any flag not listed here, including DirectCall, falls through to the manufacturer
            // checks below.
            switch (uldProduct.CreatorFlag)
            {
                case UldCreatorFlag.FromJson:
                case UldCreatorFlag.FromParquetFile:
                case UldCreatorFlag.FromCsvFile:
                case UldCreatorFlag.XmlJson:
                    return true;
            }

            var manufacturer = _pluginHelper.GetCorrectManufacturerName(uldProduct.Manufacturer);

            // Because of the &&, the feature request is sent only after the validity request has
            // succeeded.
            return IsManufacturerValid(manufacturer) && CanManufacturerOfferUlds(manufacturer);
        }

        private bool IsManufacturerValid(string manufacturer)
        {
            var requestMsg = _framework.CreateMessageForManufValidRequest(manufacturer);
            var replyMsg = _framework.SendMessageWithReply(requestMsg);

            if (null == replyMsg)
            {
                return false;
            }

            // A missing reply, a missing ManufName part or a part naming another manufacturer all
            // count as invalid; for example, a reply part for "abc" does not validate "ABC",
            // because the comparison is ordinal.
            if (!replyMsg.TryGetPart("ManufName", out var manufPart) || null == manufPart)
            {
                return false;
            }

            if (!IsMessagePartForManufacturer(manufacturer, manufPart))
            {
                return false;
            }

            return manufPart.TryGetBoolPart("Valid", out var isValid) && isValid;
        }

        private bool CanManufacturerOfferUlds(string manufacturer)
        {
            var requestMsg = _framework.CreateMessageForManufFeatureRequest(manufacturer);
            var replyMsg = _framework.SendMessageWithReply(requestMsg);

            if (null == replyMsg)
            {
                return false;
            }

            // The reply may hold several ManufName parts; only those naming this manufacturer are
            // searched, and one exact "OfferULD" flag in any of them is enough.
            return replyMsg.GetParts("ManufName")
                   .Where(p => IsMessagePartForManufacturer(manufacturer, p))
                   .Any(manufPart => manufPart.GetStrings("Flag")
                             .Any(flag => string.Equals(flag, "OfferULD", StringComparison.Ordinal)));
        }

        private bool IsMessagePartForManufacturer(string manufacturer, IWrappedMessagePart messagePart)
        {
            return messagePart.TryGetString(out var manufacturerName)
                   && string.Equals(manufacturerName, manufacturer, StringComparison.Ordinal);
        }

        private void DisposeFramework()
        {
            if (_shouldDispose)
            {
                _framework.Dispose();
            }
        }

        #region dispose implementation

        public void Dispose()
        {
            DisposeFramework();
            GC.SuppressFinalize(this);
        }

        ~ProductValidator()
        {
            DisposeFramework();
        }

        #endregion
    }
}
