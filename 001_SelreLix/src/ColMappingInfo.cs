/*
 * Keeps two sets of XML column mappings, namespace prefixes and typed XPath columns: a shared set
 * read from ColMapping.xml in the assembly directory and a private set read from the user's
 * app-data folder. LoadMappings and ImportMappings parse documents into four lists, skipping
 * malformed entries and exact duplicates. The Add and Delete methods change only the private
 * lists, and SaveMappings or ExportMappings write only those lists back out. Column types are
 * stored as localized strings, so StringFromType, TypeFromString and GetColumnTypeStrings must
 * stay in step with each other. The getters return fresh arrays, with shared entries first.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using System.Xml;
using System.Collections;
using System.Text;
using System.IO;

namespace SelreLix
{
    public class ColMappingInfo : GlobalizedObject
    {
        /// <summary>
        /// Shared lists are filled only by LoadMappings. No method in this class adds to, removes
        /// from or saves them afterwards.
        /// </summary>
        ArrayList sharedNamespaces = new ArrayList();
        /// <summary>
        /// Private lists hold ParsingNamespace and PostItemCustomFieldInternal objects. They are
        /// the only lists that imports, edits and saves touch.
        /// </summary>
        ArrayList privateNamespaces = new ArrayList();
        ArrayList sharedColumns = new ArrayList();
        ArrayList privateColumns = new ArrayList();

        public ColMappingInfo()
        {

        }
        #region Load/Save/Import/Export

        /// <summary>
        /// A missing or unreadable file leaves its XmlDocument empty, and an empty document yields
        /// no nodes, so that set simply stays as it was. The lists are not cleared first, so a
        /// second call merges again, and the loaders drop exact duplicates.
        /// </summary>
        public void LoadMappings()
        {
            // The outer try catches anything the parsing steps throw and stops loading silently,
            // keeping whatever had already been added.
            try
            {
                // shared mappings
                XmlDocument sharedColMappingDoc = new XmlDocument();
                string sharedPath = NGUtils.GetAssemblyDir() + @"ColMapping.xml";
                if (File.Exists(sharedPath))
                {
                    try
                    {
                        sharedColMappingDoc.Load(sharedPath);
                    }
                    catch (Exception e)
                    {
                        Util.Logger.Warn("ColMappingInfo.LoadMappings: Exception loading column mappings from '{0}'", e, sharedPath);
                    }
                }
                // Namespaces from both files are parsed before any columns. Duplicates are checked
                // only within each target list, so the same entry can sit in both the shared and
                // the private list.
                LoadNamespacesForColMapping(sharedColMappingDoc, sharedNamespaces);

                // private mappings
                string privatePath = NGUtils.GetUserAppDataPath() + @"ColMapping.xml";
                XmlDocument privateColMappingDoc = new XmlDocument();
                if (File.Exists(privatePath))
                {
                    try
                    {
                        privateColMappingDoc.Load(privatePath);
                    }
                    catch (Exception e)
                    {
                        Util.Logger.Warn("ColMappingInfo.LoadMappings: Exception loading private column mappings from '{0}'", e, privatePath);
                    }
                }
                LoadNamespacesForColMapping(privateColMappingDoc, privateNamespaces);

                LoadColumnsForColMapping(sharedColMappingDoc, sharedColumns);
                LoadColumnsForColMapping(privateColMappingDoc, privateColumns);
            }
            catch (Exception)
            {
                //if any exceptions occur, we just use the defaults!
            }

        }

        /// <summary>
        /// Merges another mapping file into the private lists by the same rules as LoadMappings,
        /// and a missing or unparseable file adds nothing. Unlike LoadMappings, exceptions thrown
        /// by the parsing steps are not caught here.
        /// </summary>
        public void ImportMappings(string path)
        {
            XmlDocument importedColMappingDoc = new XmlDocument();
            if (File.Exists(path))
            {
                try
                {
                    importedColMappingDoc.Load(path);
                }
                catch (Exception e)
                {
                    Util.Logger.Warn("ColMappingInfo.ImportMappings: Exception loading private column mappings from '{0}'", e, path);
                }
            }
            LoadNamespacesForColMapping(importedColMappingDoc, privateNamespaces);
            LoadColumnsForColMapping(importedColMappingDoc, privateColumns);
        }

        /// <summary>
        /// Targets the same app-data ColMapping.xml that LoadMappings reads as the private set, and
        /// replaces its contents.
        /// </summary>
        public void SaveMappings()
        {
            //we can only save the private col mapping
            string path = NGUtils.GetUserAppDataPath() + @"ColMapping.xml";
            SaveMappings(path);
        }

        /// <summary>
        /// Writes exactly what SaveMappings writes, so an exported file can be read back with
        /// ImportMappings.
        /// </summary>
        public void ExportMappings(string path)
        {
            SaveMappings(path);
        }
        //Write out private column mappings to an XML file.
        protected void SaveMappings(string path)
        {
            // Nesting is ColumnMappings, then Namespaces holding Namespace elements (prefix
            // attribute, URI as text), then Columns holding Column elements with Name, Type and
            // XPath children. These are the same paths the loaders query.
            XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8);
            writer.WriteStartElement("ColumnMappings");
            writer.WriteStartElement("Namespaces");
            foreach (ParsingNamespace ns in privateNamespaces)
            {
                writer.WriteStartElement("Namespace");
                writer.WriteAttributeString("prefix", ns.Prefix);
                writer.WriteString(ns.NamespaceURI);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteStartElement("Columns");
            foreach (PostItemCustomFieldInternal field in privateColumns)
            {
                writer.WriteStartElement("Column");
                writer.WriteElementString("Name", field.FieldName);
                // The type is stored as the localized display string. Under a different UI
                // language TypeFromString may not recognize it, and that column is then skipped on
                // load; the literal "DateTime" is the exception and is always accepted. A type
                // other than the three known ones is written as the unknown string and is likewise
                // skipped on reload.
                writer.WriteElementString("Type", StringFromType(field.PropType));
                writer.WriteElementString("XPath", field.Xpath);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();
        }

        #endregion

        #region Parsing

        /// <summary>
        /// Adds each Namespace element that has a non-empty prefix attribute and non-empty text,
        /// unless the list already holds an equal one. Example: the entries (a, U1), (a, U1) and
        /// (a, U2) add two items, and an entry with no prefix is ignored.
        /// </summary>
        protected void LoadNamespacesForColMapping(XmlDocument colMappingDoc, ArrayList namespaces)
        {
            XmlNodeList nsNodes = colMappingDoc.SelectNodes("/ColumnMappings/Namespaces/Namespace");
            if (nsNodes != null)
            {
                foreach (XmlNode nsNode in nsNodes)
                {
                    XmlAttributeCollection attributes = nsNode.Attributes;
                    if (attributes != null)
                    {
                        XmlAttribute prefixAttr = attributes["prefix"];
                        string prefix = prefixAttr != null ? prefixAttr.Value : null;
                        if (prefix != null && prefix.Length > 0)
                        {
                            string nsURI = nsNode.InnerText;
                            if (nsURI.Length > 0)
                            {
                                ParsingNamespace pNS = new ParsingNamespace(prefix, nsURI);
                                bool found = false;
                                // Linear scan that compares with ParsingNamespace.Equals, meaning
                                // same prefix and same URI.
                                foreach (ParsingNamespace x in namespaces)
                                {
                                    if (pNS.Equals(x))
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    namespaces.Add(pNS);
                                }
                            }
                        }
                    }
                }
            }
        }


        //Populate custom fields for an ColMapping.xml document
        protected void LoadColumnsForColMapping(XmlDocument colMappingDoc, ArrayList custFields)
        {
            XmlNodeList colNodes = colMappingDoc.SelectNodes("/ColumnMappings/Columns/Column");
            if (colNodes != null)
            {
                foreach (XmlNode node in colNodes)
                {
                    // A missing child element defaults to an empty string. An empty Name or XPath
                    // is still accepted, but an empty or unrecognized Type makes TypeFromString
                    // throw, and the column is skipped.
                    string name = "";
                    XmlNode nameNode = node.SelectSingleNode("Name");
                    if (nameNode != null)
                    {
                        name = nameNode.InnerText;
                    }

                    string propType = "";
                    XmlNode propTypeNode = node.SelectSingleNode("Type");
                    if (propTypeNode != null)
                    {
                        propType = propTypeNode.InnerText;
                    }
                    string xpath = "";
                    XmlNode xpathNode = node.SelectSingleNode("XPath");
                    if (xpathNode != null)
                    {
                        xpath = xpathNode.InnerText;
                    }

                    var outlookType = OlUserPropertyType.olText;
                    try
                    {
                        outlookType = TypeFromString(propType);
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }

                    // Duplicates are found with PostItemCustomFieldInternal.Equals, which requires
                    // both the base field equality and the same XPath.
                    PostItemCustomFieldInternal newCustomField = new PostItemCustomFieldInternal(name, outlookType, null, xpath);
                    bool found = false;
                    foreach (PostItemCustomFieldInternal x in custFields)
                    {
                        if (newCustomField.Equals(x))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        custFields.Add(newCustomField);
                    }
                }
            }
        }
        #endregion

        #region Convenience

        /// <summary>
        /// The order and strings here are exactly the ones TypeFromString accepts, so any choice
        /// taken from this array parses back.
        /// </summary>
        public string[] GetColumnTypeStrings()
        {
            return new[] { _S("PropTypeText"), _S("PropTypeNumber"), _S("PropTypeDateTime") };
        }

        /// <summary>
        /// Inverse of TypeFromString for text, number and date-time. Any other OlUserPropertyType
        /// maps to the unknown string, which TypeFromString rejects.
        /// </summary>
        public string StringFromType(OlUserPropertyType propType)
        {
            switch (propType)
            {
                case OlUserPropertyType.olText:
                    return _S("PropTypeText");
                case OlUserPropertyType.olNumber:
                    return _S("PropTypeNumber");
                case OlUserPropertyType.olDateTime:
                    return _S("PropTypeDateTime");
                default:
                    return _S("PropTypeUnknown");
            }
        }
        //corresponds to getColumnTypeStrings
        public OlUserPropertyType TypeFromString(string typeStr)
        {
            // typeStr must not be null. Matching is exact and case-sensitive against the current
            // localized strings, and anything else throws ArgumentException, which the loaders
            // treat as skip and AddColumn treats as failure.
            if (typeStr.Equals(_S("PropTypeText")))
            {
                return OlUserPropertyType.olText;
            }
            if (typeStr.Equals(_S("PropTypeNumber")))
            {
                return OlUserPropertyType.olNumber;
            }
            //this includes "DateTime" for backwards compatibility
            //previous versions did not have built in translations, so this text
            //will not have been localized in the ColMapping.xml file
            if (typeStr.Equals(_S("PropTypeDateTime")) || typeStr.Equals("DateTime"))
            {
                return OlUserPropertyType.olDateTime;
            }
            throw new ArgumentException(_S("BadTypeFromString"));
        }

        #endregion


        /// <summary>
        /// ArrayList.Remove drops the first entry that Equals the argument, so an equal copy works
        /// as well as the same instance. Shared entries and values not in the list are left
        /// untouched.
        /// </summary>
        public void DeleteNamespace(ParsingNamespace ns)
        {
            privateNamespaces.Remove(ns);
        }

        /// <summary>
        /// Removes the first private column equal by name, type and XPath; no-op if none matches.
        /// </summary>
        public void DeleteColumn(PostItemCustomFieldInternal field)
        {
            privateColumns.Remove(field);
        }
        
        /// <summary>
        /// Unlike loading, no duplicate check is made, so two calls with the same values store two
        /// entries.
        /// </summary>
        public ParsingNamespace AddNamespace(string prefix, string uri)
        {
            var ns = new ParsingNamespace(prefix, uri);
            privateNamespaces.Add(ns);
            return ns;
        }

        /// <summary>
        /// Returns null and adds nothing when type is not one of the strings TypeFromString
        /// accepts. A null type is not caught here.
        /// </summary>
        public PostItemCustomFieldInternal AddColumn(string name, string type, string xpath)
        {
            OlUserPropertyType propType;
            try
            {
                propType = TypeFromString(type);
            }
            catch (ArgumentException)
            {
                return null;
            }
            var field = new PostItemCustomFieldInternal(name, propType, null, xpath);
            privateColumns.Add(field);
            return field;
        }


        /// <summary>
        /// Builds a new array, shared entries before private ones. The elements are the stored
        /// objects themselves, so changing their fields changes the mappings.
        /// </summary>
        public ParsingNamespace[] GetAllNamespaces()
        {
            var allNamespaces = new ArrayList();
            allNamespaces.AddRange(sharedNamespaces);
            allNamespaces.AddRange(privateNamespaces);
            return (ParsingNamespace[])allNamespaces.ToArray(typeof(ParsingNamespace));
        }
        /// <summary>
        /// When sharedOnly is false, this returns only the private entries, not both;
        /// GetAllNamespaces gives the union.
        /// </summary>
        public ParsingNamespace[] GetNamespaces(bool sharedOnly)
        {
            var allNamespaces = new ArrayList();
            if (sharedOnly)
            {
                allNamespaces.AddRange(sharedNamespaces);
            }
            else
            {
                allNamespaces.AddRange(privateNamespaces);
            }
            return (ParsingNamespace[])allNamespaces.ToArray(typeof(ParsingNamespace));
        }

        /// <summary>
        /// Same ordering and sharing of element objects as GetAllNamespaces.
        /// </summary>
        public PostItemCustomFieldInternal[] GetAllCustomFields()
        {
            var allColumns = new ArrayList();
            allColumns.AddRange(sharedColumns);
            allColumns.AddRange(privateColumns);
            return (PostItemCustomFieldInternal[])allColumns.ToArray(typeof(PostItemCustomFieldInternal));
        }
        /// <summary>
        /// When sharedOnly is false, this returns the private columns only.
        /// </summary>
        public PostItemCustomFieldInternal[] GetCustomFields(bool sharedOnly)
        {
            var allColumns = new ArrayList();
            if (sharedOnly)
            {
                allColumns.AddRange(sharedColumns);
            }
            else
            {
                allColumns.AddRange(privateColumns);
            }
            return (PostItemCustomFieldInternal[])allColumns.ToArray(typeof(PostItemCustomFieldInternal));
        }
    }

    /// <summary>
    /// Two instances are equal when both prefix and URI match ordinally. GetHashCode combines the
    /// same two fields, so equal instances hash alike.
    /// </summary>
    public class ParsingNamespace
    {
        public string Prefix;
        public string NamespaceURI;
        public ParsingNamespace(string prefix, string uri)
        {
            this.Prefix = prefix;
            this.NamespaceURI = uri;
        }

        public override bool Equals(object obj)
        {
            ParsingNamespace pNS = obj as ParsingNamespace;
            if (pNS == null)
                return false;
            return (Prefix.Equals(pNS.Prefix) && NamespaceURI.Equals(pNS.NamespaceURI));
        }

        public override int GetHashCode()
        {
            return Prefix.GetHashCode() ^ NamespaceURI.GetHashCode();
        }
    }

    /// <summary>
    /// A column definition: a PostItemCustomField plus the XPath used to extract its value.
    /// </summary>
    public class PostItemCustomFieldInternal : PostItemCustomField
    {
        public string Xpath;
        public PostItemCustomFieldInternal(string fieldName, OlUserPropertyType propType, object data, string xpath)
            : base(fieldName, propType, null)
        {
            this.Xpath = xpath;
        }

        /// <summary>
        /// Produces a plain field holding data; the XPath is not carried over.
        /// </summary>
        public PostItemCustomField GetNewCustomField(object data)
        {
            return new PostItemCustomField(FieldName, PropType, data);
        }

        /// <summary>
        /// Equal only to another PostItemCustomFieldInternal whose base fields and XPath both
        /// match.
        /// </summary>
        public override bool Equals(object obj)
        {
            PostItemCustomFieldInternal custField = obj as PostItemCustomFieldInternal;
            if (custField == null)
                return false;

            if (base.Equals(custField) == false)
                return false;
            return Xpath.Equals(custField.Xpath);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ Xpath.GetHashCode();
        }
    }

}
