using System.Collections.Generic;
using System.IO;

namespace QuoteTemplateGenerator.Services
{
    /// <summary>
    /// Interface to resource embedded in a custom template package
    /// </summary>
    public interface IResourceService
    {
        #region Strings
        /// <summary>
        /// Does a string exist
        /// </summary>
        /// <param name="name">String name</param>
        /// <returns>true if the string exist else false</returns>
        bool StringExists(string name);

        /// <summary>
        /// Gets a string
        /// </summary>
        /// <param name="name">String name</param>
        /// <returns>String value</returns>
        string GetString(string name);
        #endregion

        #region Images
        /// <summary>
        /// Does an image exist
        /// </summary>
        /// <param name="name">Image name</param>
        /// <returns>true if the image exists else false</returns>
        bool ImageExists(string name);

        /// <summary>
        /// Gets an image
        /// </summary>
        /// <param name="name">Image name</param>
        /// <returns>Stream of image</returns>
        Stream GetImage(string name);
        #endregion

        #region Custom Templates
        /// <summary>
        /// Gets a custom template
        /// </summary>
        /// <param name="templateName">Template name</param>
        /// <returns>Content of the custom template</returns>
        string GetTemplate(string templateName);
        #endregion

        /// <summary>
        /// Gets an enumeration of the resource names
        /// </summary>
        /// <returns>Enumeration of the resource names</returns>
        IEnumerable<string> CustomResourceNames();

        /// <summary>
        /// Gets a font from an embedded resource
        /// </summary>
        /// <param name="name">Font name</param>
        /// <returns></returns>
        Stream GetFont(string name);
    }
}
