/*
 * Holds a template document as an observable list of template parts and stores it as XML under the
 * root element TemplateDocument. LoadFromFile deserializes a file and then runs EnsureProductParts
 * on every loaded part. SaveToFile reports failure through its return value instead of throwing.
 * Select finds a part by its type.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace QuoterTemplateProcessor
{
    [XmlRoot("TemplateDocument")]
    public class TemplateDocModel
    {
        /// <summary>
        /// XmlSerializer uses this parameterless constructor, so Parts must exist before
        /// deserialization fills it.
        /// </summary>
        public TemplateDocModel()
        {
            this.Parts = new ObservableCollection<TemplatePartModel>();
        }

        /// <summary>
        /// Adds the eight default parts whatever value the flag has.
        /// </summary>
        public TemplateDocModel(bool loadDefault) : this()
        {
            this.LoadDefaultParts();
        }

        private void LoadDefaultParts()
        {
            this.Parts.Add(new TemplatePartModel(TemplatePartModel.PartType.QuoteHeader));
            this.Parts.Add(new TemplatePartModel(TemplatePartModel.PartType.CoverLetter));
            this.Parts.Add(new TemplatePartModel(TemplatePartModel.PartType.OptionHeader));
            this.Parts.Add(new TemplatePartModel(TemplatePartModel.PartType.Product));
            this.Parts.Add(new TemplatePartModel(TemplatePartModel.PartType.PaymentOption));
            this.Parts.Add(new TemplatePartModel(TemplatePartModel.PartType.OptionFooter));
            this.Parts.Add(new TemplatePartModel(TemplatePartModel.PartType.QuoteFooter));
            this.Parts.Add(new TemplatePartModel(TemplatePartModel.PartType.Specifications));
        }

        public ObservableCollection<TemplatePartModel> Parts { get; set; }

        public static TemplateDocModel LoadFromFile(string filePath)
        {
            var xSerializer = new XmlSerializer(typeof(TemplateDocModel));
            var xReader = System.Xml.XmlReader.Create(filePath);
            // Deserialize throws if the file is not valid XML or if its root element is not
            // TemplateDocument.
            TemplateDocModel retVal = xSerializer.Deserialize(xReader) as TemplateDocModel;
            xReader.Close();

            // Quick fix for an old document that doesn't have parts
            foreach (var part in retVal.Parts)
            {
                part.EnsureProductParts();
            }
            return retVal;
        }

        public bool SaveToFile(string filePath)
        {
            // migrate to file, then move over the other one if ther is no problem
            try
            {
                // Serializing to a temp file first means a serialization failure leaves the
                // existing file at filePath untouched. Only a fully written file is copied over
                // it.
                string tempFile = Path.GetTempFileName();

                var xSerializer = new XmlSerializer(typeof(TemplateDocModel));
                var xWriter = System.Xml.XmlWriter.Create(tempFile);
                xSerializer.Serialize(xWriter, this);
                xWriter.Close();

                File.Copy(tempFile, filePath, true);

                try
                {
                    File.Delete(tempFile);
                }
                catch (Exception) // also just in case it is not there anymore
                {
                } // not a fatal error

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public TemplatePartModel Select(TemplatePartModel.PartType partType)
        {
            // Returns null when no part has this type. SingleOrDefault throws if two parts share
            // the type.
            return Parts.SingleOrDefault(tp => tp.TemplatePartType == partType);
        }
    }
}
