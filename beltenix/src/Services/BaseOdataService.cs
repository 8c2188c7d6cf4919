/*
 * Helpers for reading Atom-formatted OData XML entries. Each helper walks from an entry through
 * content and properties to one named field, and returns an empty string when any step is missing,
 * because the resulting exception is caught.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace beltenix.Services
{
    public class BaseOdataService
    {
        protected string GetDocumentNodeValue(XElement root, string fieldName)
        {
            try
            {
                return root.Element(Constants.atom + "content").Element(Constants.dsmd + "properties").Element(Constants.ds + fieldName).Value;
            }
            catch
            {
                return string.Empty;
            }
        }

        protected string GetLinkedDocumentNodeValue(XElement root, string linkName, string fieldName)
        {
            try
            {
                // Takes the first link whose title equals linkName; if none exists, the null
                // dereference is caught and an empty string comes back.
                var content = root.Elements(Constants.atom + "link").FirstOrDefault(x => x.Attribute("title").Value == linkName);
                // Only links whose rel is not "edit" are read, through their inline expanded
                // entry.
                if (content.Attribute("rel").Value != "edit")
                    return content.Element(Constants.dsmd + "inline").Element(Constants.atom + "entry")
                        .Element(Constants.atom + "content").Element(Constants.dsmd + "properties")
                        .Element(Constants.ds + fieldName).Value;
                else
                    return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
