/*
 * Parses a short XML reply into the name of the first node inside the root element and that node's
 * text. Any parse failure becomes an Error element with the InvalidReturn value.
 */
using System;
using System.Xml;

namespace Quoter.Integration.Cumulus
{
    class CumulusWebReturn
    {
        internal const string InvalidReturn = "Invalid Return";

        internal string ReturnValue;
        internal string ReturnElement;

        internal CumulusWebReturn(string sReturn)
        {
            try
            {
                var tr = new System.IO.StringReader(sReturn);
                var xmltr = XmlReader.Create(tr);
                xmltr.ReadStartElement();
                // For <Return><Value>abc</Value></Return>, ReadStartElement passes <Return>, so
                // ReturnElement is Value and ReturnValue is abc.
                ReturnElement = xmltr.Name;
                ReturnValue = xmltr.ReadString();
                xmltr.Close();
                tr.Close();
            }
            catch (Exception)
            {
                ReturnValue = InvalidReturn;
                ReturnElement = "Error";
            }
        }

        internal bool IsError
        {
            get
            {
                if (ReturnElement == null) return true;
                // The comparison is case-sensitive; a parse failure and a reply whose first inner
                // element is named Error both count as errors.
                return ReturnElement.Equals("Error");
            }
        }

        public override string ToString()
        {
            return string.Format("{0} = {1}", ReturnElement, ReturnValue);
        }

    }
}
