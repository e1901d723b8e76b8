/*
 * Validates a ULD product and sends its serialized bytes over the framework to every client id the
 * framework reports, aimed at either the project or the user database. Each send checks, in order,
 * for a null product, product validity and running clients, and returns the status of the first
 * failed check. Only a product that passes all three is serialized into a message and sent, ending
 * as Sent or Failed.
 */
using System;
using System.Linq;
using DcfCommunication;
using DcfCommunication.Abstracts;
using LuminaireDataTools.Abstracts;
using UnifiedLuminaireDataTools.Abstract;

namespace LuminaireDataTools.Impl
{
    public sealed class UldDispatcher : IUldDispatcher
    {
        private readonly IDcfFramework _framework;
        private readonly IProductValidator _productValidator;
        /// <summary>
        /// True only for the internal parameterless constructor, which creates both the framework
        /// and the validator; both are then disposed with this instance.
        /// </summary>
        private readonly bool _shouldDispose;

        private static IUldDispatcher _defaultInstance;

        /// <summary>
        /// Uses the shared framework and validator defaults through the injecting constructor, so
        /// disposing it leaves them alone.
        /// </summary>
        public static IUldDispatcher DefaultInstance
            => _defaultInstance ?? (_defaultInstance = new UldDispatcher(DcfFramework.DefaultInstance,
                                                                         ProductValidator.DefaultInstance));

        internal UldDispatcher() : this(new DcfFramework(), new ProductValidator()) => _shouldDispose = true;

        public UldDispatcher(IDcfFramework framework, IProductValidator productValidator)
        {
            _framework = framework;
            _productValidator = productValidator;
            _shouldDispose = false;
        }

        public DispatchStatus SendToProject(IUldProduct product)
        {
            if (null == product)
            {
                return DispatchStatus.NoProduct;
            }

            // With ProductValidator this check can mean two request/reply exchanges, and it runs
            // before the client lookup and serialization.
            if (!_productValidator.IsProductValid(product))
            {
                return DispatchStatus.InvalidProduct;
            }

            return SendWithDcf(product, "Project");
        }

        public DispatchStatus SendToDatabase(IUldProduct product)
        {
            if (null == product)
            {
                return DispatchStatus.NoProduct;
            }

            if (!_productValidator.IsProductValid(product))
            {
                return DispatchStatus.InvalidProduct;
            }

            return SendWithDcf(product, "UserDatabase");
        }

        private DispatchStatus SendWithDcf(IUldProduct product, string target)
        {
            // Materialised once so the emptiness check and the send use the same ids. A null or
            // empty result is reported as RalnerenNotRunning.
            var clientIds = _framework.GetRalnerenClientIds()?.ToArray();
            if (null == clientIds || !clientIds.Any())
            {
                return DispatchStatus.RalnerenNotRunning;
            }

            // The product is serialized only once clients are known to exist.
            var uld = product.SaveToArray();
            var msg = _framework.CreateMessageForSendingUlds(uld, target);

            // A false from SendMessage becomes Failed; exceptions from serialization or sending
            // are not caught here and reach the caller.
            return _framework.SendMessage(msg, clientIds) ? DispatchStatus.Sent : DispatchStatus.Failed;
        }

        private void DisposeFramework()
        {
            if (!_shouldDispose)
            {
                return;
            }

            _framework.Dispose();
            _productValidator.Dispose();
        }

        #region dispose implementation

        public void Dispose()
        {
            DisposeFramework();
            GC.SuppressFinalize(this);
        }

        ~UldDispatcher()
        {
            DisposeFramework();
        }

        #endregion
    }
}
