using System.Xml;

namespace SelreLix.UtilXml
{
    /// <summary>
    /// This is the base class for models that define common functionality
    /// with respect to Xml nodes
    /// </summary>
    class UtilXmlNode
    {
        //We can move these back into their respetive calls, however
        //it might be worth while to keep the XPath queries in a common
        //place so changes to the XML format only need to be changed once

        // Static methods
        public static string GetAttributeValue(XmlNode xmlNode, string attributeName)
        {
            // Returns an empty string, never null, when the attribute is absent, so callers cannot
            // tell a missing attribute from an empty one.
            XmlNode attributeNode = xmlNode.Attributes[attributeName];
            if (attributeNode != null)
                return attributeNode.Value;
            else
                return "";
        }
        public static string GetAttributeValue(XmlNode xmlNode, string attributeName, string namespaceUri)
        {
            // Matches on local name and namespace URI together; an attribute with the same name in
            // another namespace counts as missing.
            XmlAttribute attributeNode = xmlNode.Attributes[attributeName, namespaceUri];
            if (attributeNode != null)
            {
                string attribValue = attributeNode.Value;
                if (attribValue != null)
                    return attribValue;
                else
                    return "";
            }
            else
                return "";
        }

        public static string GetAttributeValueByXPath(XmlNode xmlNode, string xPath, XmlNamespaceManager xnsm)
        {
            // The XPath should select an attribute or text node, because only their Value holds
            // the text; for an element Value is null.
            XmlNode attributeNode = xmlNode.SelectSingleNode(xPath, xnsm);
            if (attributeNode != null)
            {
                return attributeNode.Value;
            }
            else
                return "";
        }

        /// <summary>
        /// The Value method exists because special treatment was needed of the 
        /// XML so that it's unmangled.  
        /// 
        /// Some notes:
        /// 1) XmlElement.InnerText: keeps the uncode unmangled over so 
        /// strings are returned as bytes (&#39; instead of ')
        /// 
        /// 2) XmlElement.Value: if the node contains any children returns empty string ("")
        /// 
        /// 3) XmlElement.FirstChildElement.CData: returns the unmangled xml with CDATA 
        /// attached so strings are output as plain text
        /// 
        /// 4) When assigning the keyword value from the XML, it it needs to use this
        /// method not the others so that the strings are treated as plain text
        /// 
        /// Only the value of a first child text node is returned, otherwise an empty string
        /// </summary>
        public static string GetValue(XmlNode xmlNode)
        {
            string nodeValue = "";   
            // Only a text node in first position counts: a leading CDATA section, comment or child
            // element gives an empty string even if text follows. The parser has already decoded
            // entities, so the value is plain text.
            if (xmlNode.HasChildNodes && xmlNode.FirstChild.NodeType == XmlNodeType.Text)
            {
                nodeValue = xmlNode.FirstChild.Value;
            }
            return nodeValue;
        }
    }

    /// <summary>
    /// This is the base class for models that define common functionality
    /// with respect to Xml documents
    /// </summary>
    class UtilXmlDoc
    {
        /// <summary>
        /// Finds a value for a field from the root doc
        /// This returns a string from an element via a xpath
        /// result must return a string only, so the xpath
        /// must reference the text of the node
        /// </summary>
        /// <param name="xmlDoc">The XML doccument</param>
        /// <param name="xPath">The xpath for the node that you want</param>
        /// <param name="xnsm">Any namespaces used within the xpath</param>
        public static string GetXmlNodeValue(XmlDocument xmlDoc, string xPath, XmlNamespaceManager xnsm)
        {
            string value = "";
            // A missing node and a node without leading text both give an empty string.
            XmlNode selectedNode = xmlDoc.SelectSingleNode(xPath, xnsm);
            if (selectedNode != null)
            {
                value = UtilXmlNode.GetValue(selectedNode);
            }
            return value;
        }
    }

    /// <summary>
    /// This is the base class for models that define common functionality
    /// with respect to Xml elements
    /// </summary>
    class UtilXmlElement
    {
        /// <summary>
        /// Finds a value for a field from a given Xml element
        /// </summary>
        /// <param name="xmlElement">The XML element</param>
        /// <param name="xPath">The xpath for the node that you want</param>
        /// <param name="xnsm">Any namespaces used within the xpath</param>
        public static string GetXmlNodeValue(XmlElement xmlElement, string xPath, XmlNamespaceManager xnsm)
        {
            string value = "";
            // The XPath is evaluated with xmlElement as context, so a path without a leading slash
            // searches only below this element.
            XmlNode selectedNode = xmlElement.SelectSingleNode(xPath, xnsm);
            if (selectedNode != null)
            {
                value = UtilXmlNode.GetValue(selectedNode);
            }
            return value;
        }
    }


}
