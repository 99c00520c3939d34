/*
 * Provides the XSLT extension function "message", which records a calculation message through
 * ICalcMessageService. CalcMessage is the definition. Its MakeFunctionCall hands the shared
 * service to a CalcMessageCall, and that call builds a CalcMessageHandler on each invocation. The
 * handler first resolves the context node into a location type, an identifier and an option name
 * using GetLocationTypeAndIdentifierFromContext. It then maps the type string to a CalcMessageType
 * and saves the message at product, quote option, payment option or quote level. ClearMessages
 * uses the same lookup to clear one group at the matching level. Invalid input is reported as
 * XsltProcessingException.
 */
using SytaBex.Models.CalculationMessages;
using Saxon.Api;
using System;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using System.Xml.Linq;
using QuoteTemplateGenerator.Exceptions;

namespace QuoteTemplateGenerator.XsltFunctions.CalcMessages
{

    /// <summary>
    /// Extension definition for "message". It holds the service only so that each call object it
    /// creates can reuse it.
    /// </summary>
    public class CalcMessage : ExtensionFunctionDefinition
    {
        /// <summary>
        /// Passed unchanged to every CalcMessageCall that MakeFunctionCall returns, so all calls
        /// write through one service instance.
        /// </summary>
        private ICalcMessageService _calcMessageService;

        public CalcMessage(ICalcMessageService calcMessageService)
        {
            _calcMessageService = calcMessageService;
        }

        public override ExtensionFunctionCall MakeFunctionCall()
        {
            return new CalcMessageCall(_calcMessageService);
        }

        /// <summary>
        /// Local name "message" in the shared extension namespace. The error texts below refer to
        /// the function by the same local name.
        /// </summary>
        public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "message");

        /// <summary>
        /// Arguments five and six (description and group) are optional. The call object reads them
        /// only when they are present and otherwise passes null.
        /// </summary>
        public override int MaximumNumberOfArguments => 6;

        /// <summary>
        /// Context, type and key are always required. The message text is the fourth argument, so a
        /// three-argument call still indexes it.
        /// </summary>
        public override int MinimumNumberOfArguments => 3;

        public override XdmSequenceType[] ArgumentTypes
        {
            get
            {
                // Order matters: the call object reads these by position, with the node first and
                // then type, key, message, description and group.
                return new XdmSequenceType[]
                {
                    new XdmSequenceType(XdmAnyNodeType.Instance , ' '),//context
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),// type
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),// key
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),// message
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),// description
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),// group
                };
            }
        }

        /// <summary>
        /// Declared as an optional string, but the call always returns an empty sequence, so
        /// templates get nothing back.
        /// </summary>
        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
        {
            return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) , '?');
        }

    }
    /// <summary>
    /// Per-call worker that turns a context node into a save or clear target on the service. It
    /// keeps no state besides the service.
    /// </summary>
    internal class CalcMessageHandler
    {
        private ICalcMessageService _calcMessageService;

        internal CalcMessageHandler(ICalcMessageService calcMessageService)
        {
            _calcMessageService = calcMessageService;
        }
        /// <summary>
        /// Resolves the location, validates the type, then saves at the matching level. Every check
        /// runs before any service call, so a rejected message is never stored.
        /// </summary>
        internal void AddMessage( string type , string key , string message, string description, string group, XdmNode context)
        {
            // Tuple order is (location type, identifier, option name).
            var location = GetLocationTypeAndIdentifierFromContext(context);
            var locationType = location.Item1;
            var locationIdentifier = location.Item2;
            var optionName = location.Item3;
            // The lookup fills in a type for any non-null node ("Quote" at worst). In practice
            // this throws only when the context node is null.
            if (string.IsNullOrWhiteSpace(locationType) && string.IsNullOrWhiteSpace(locationIdentifier))
            {
                throw new XsltProcessingException("Exception during call to cq:message: there is no valid context node identifiable and locationIdentifier is empty");
            }

            // MessageType is left unset here and is filled in by the switch below.
            CalculationMessage msg = new CalculationMessage
            {
                Key = key,
                Message = message,
                Description = description,
                Group = group
            };

            // Type names match exactly and case-sensitively; detail maps to Detail. Any
            // other value, null included, throws before the message is saved.
            switch(type)
            {
                case "info":
                    msg.MessageType = CalcMessageType.Info;
                    break;

                case "warning":
                    msg.MessageType = CalcMessageType.Warning;
                    break;

                case "error":
                    msg.MessageType = CalcMessageType.Error;
                    break;

                case "detail":
                    msg.MessageType = CalcMessageType.Detail;
                    break;

                default:
                    throw new XsltProcessingException("Exception during call to cq:message: message type specified '" + type + "' is not valid" );
            }

            // save correct level msg

            if (locationType == "Product")
            {
                // A Product element without a non-blank UniqueID child fails here instead of
                // saving at quote level.
                if (string.IsNullOrWhiteSpace(locationIdentifier))
                {
                    throw new XsltProcessingException("Exception during call to cq:message: locationIdentifier is empty for product");
                }
                _calcMessageService.SaveMessageToProduct(msg, locationIdentifier);
            }
            else if (locationType == "QuoteOption")
            {
                if (string.IsNullOrWhiteSpace(locationIdentifier))
                {
                    throw new XsltProcessingException("Exception during call to cq:message: locationIdentifier is empty for quote option");
                }
                // For a quote option, the identifier passed is the option's Name child.
                _calcMessageService.SaveMessageToQuoteOption(msg, locationIdentifier);
            }
            else if (locationType == "PaymentOption")
            {
                if (string.IsNullOrWhiteSpace(locationIdentifier))
                {
                    throw new XsltProcessingException("Exception during call to cq:message: locationIdentifier is empty for payment option");
                }
                // The option name comes from the Name child of the element two levels above the
                // payment option. It stays null when the payment option's own Name is blank, but
                // that case has already been rejected above.
                if (string.IsNullOrWhiteSpace(optionName))
                {
                    throw new XsltProcessingException("Exception during call to cq:message: optionName is empty for payment option");
                }
                // The argument order is option name first, then the payment option's own name.
                _calcMessageService.SaveMessageToPaymentOption(msg, optionName , locationIdentifier);
            }
            else if (locationType == "Client")
            {
                // no unique id for the client - save it to the quote
                _calcMessageService.SaveMessageToQuote(msg);
            }
            else
            {
                // can't determine context node - save it to the quote
                _calcMessageService.SaveMessageToQuote(msg);
            }
        }

        /// <summary>
        /// Clears one group at the level the context node resolves to. Unlike AddMessage, a
        /// location type other than the five handled ones (for example the local name of an
        /// unrelated element) matches no branch and clears nothing, without error.
        /// </summary>
        internal void ClearMessages( string group , XdmNode context)
        {
            var location = GetLocationTypeAndIdentifierFromContext(context);
            var locationType = location.Item1;
            var locationIdentifier = location.Item2;
            var optionName = location.Item3;

            // As in AddMessage, this throws only for a null context, because any non-null node
            // gets a type.
            if (string.IsNullOrWhiteSpace(locationType))
            {
                throw new XsltProcessingException("Exception during call to cq:clear-messages: there is no valid context node identifiable");
            }

            // save correct level msg
            if (locationType == "Product")
            {
                if (string.IsNullOrWhiteSpace(locationIdentifier))
                {
                    throw new XsltProcessingException("Exception during call to cq:clear-messages: locationIdentifier is empty for product");
                }
                _calcMessageService.ClearMessagesFromProduct(locationIdentifier, group);
            }
            else if (locationType == "QuoteOption")
            {
                if (string.IsNullOrWhiteSpace(locationIdentifier))
                {
                    throw new XsltProcessingException("Exception during call to cq:clear-messages: locationIdentifier is empty for quote option");
                }
                _calcMessageService.ClearMessagesFromQuoteOption(locationIdentifier, group);
            }
            else if (locationType == "PaymentOption")
            {
                if (string.IsNullOrWhiteSpace(locationIdentifier))
                {
                    throw new XsltProcessingException("Exception during call to cq:clear-messages: locationIdentifier is empty for payment option");
                }
                if (string.IsNullOrWhiteSpace(optionName))
                {
                    throw new XsltProcessingException("Exception during call to cq:clear-messages: optionName is empty for payment option");
                }
                _calcMessageService.ClearMessagesFromPaymentOption(optionName, locationIdentifier , group);
            }
            else if (locationType == "Client")
            {
                // A client has no identifier of its own, so its messages are cleared at quote
                // level, the same level AddMessage saves them to.
                _calcMessageService.ClearMessagesFromQuote(group);
            }
            else if (locationType == "Quote")
            {
                _calcMessageService.ClearMessagesFromQuote(group);
            }
        }

        /// <summary>
        /// Returns (type, identifier, option name). The type is the element's local name, or
        /// "Quote" for the root or an unnamed node. The identifier and option name are filled only
        /// for Product, QuoteOption and PaymentOption.
        /// </summary>
        internal Tuple<string,string,string> GetLocationTypeAndIdentifierFromContext(XdmNode context)
        {
            // A null context yields three nulls, and both callers treat that as an error.
            if( context == null )
                return new Tuple<string, string, string>(null, null, null);

            // The parameter is already typed as XdmNode, so the check below leaves ctxNode set to
            // the context node whenever it is non-null.
            XdmItem contextNode = context;

            // setup return values
            string lId = null; // locationIdentifier
            string oName = null; // optionName
            string lType = null; // locationType

            XdmNode ctxNode = null;

            try
            {
                if (contextNode is XdmNode)
                {
                    ctxNode = (XdmNode)contextNode;
                }
            }
            catch {
                // ignore - this will be fine to continue checking
            }

            // The document root and nodes with no name map to "Quote". For example, passing "/" as
            // context makes AddMessage fall through to SaveMessageToQuote and makes ClearMessages
            // call ClearMessagesFromQuote.
            if (ctxNode == null || ctxNode.Equals(ctxNode.Root) || ctxNode.NodeName == null)
            {
                lType = "Quote";
            }
            else
            {
                // Only the local name is compared, so an element named p:Product still resolves to
                // "Product".
                lType = ctxNode.NodeName.LocalName; // get node name
            }

            if (lType == "Product")
            {
                // The node is serialized and reparsed as LINQ to XML to read its children.
                // Element("UniqueID") matches only an unqualified child, and a missing child
                // leaves the identifier null.
                XElement product = XElement.Parse(ctxNode.OuterXml);
                lId = product.Element("UniqueID")?.Value;
            }
            else if (lType == "QuoteOption")
            {
                XElement quoteOption = XElement.Parse(ctxNode.OuterXml);
                // For a quote option, the Name serves as both the identifier and the option name.
                lId = quoteOption.Element("Name")?.Value;
                oName = lId;
            }
            else if (lType == "PaymentOption")
            {
                XElement paymentOption = XElement.Parse(ctxNode.OuterXml);
                // The payment option's own Name is the identifier. The enclosing option's Name is
                // read from the grandparent only when this Name is non-blank.
                lId = paymentOption.Element("Name")?.Value;
                if( string.IsNullOrWhiteSpace( lId ) == false )
                {
                    XElement quoteOption = XElement.Parse(ctxNode.Parent.Parent.OuterXml);
                    oName = quoteOption.Element("Name")?.Value;
                }
            }
            // Example: <Product><UniqueID>P1</UniqueID></Product> yields ("Product", "P1", null).
            return new Tuple<string, string, string>( lType , lId, oName );

        }
    }
}
