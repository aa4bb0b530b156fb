/*
 * Builds and reads XML-RPC messages as XmlDocument nodes and posts them over HTTP. The Create
 * methods return nodes owned by the given document but not attached to it, so they must be
 * appended into a methodCall tree whose serialized text SendXmlRpcRequest posts. That method
 * records request and reply text in optional writers and turns a fault reply into an
 * XmlRpcFaultException. The Parse methods turn reply nodes back into XmlRpcParam and XmlRpcMember
 * objects, each value kept as a string tagged with an XmlRpcValueType.
 */
using System;
using System.Xml;
using System.Net;
using System.IO;
using System.Collections;

namespace ZenveVia
{
	/// <summary>
	/// Tags each scalar value with its XML-RPC type; xrv_int is the first member, so a field of
	/// this type that was never assigned reads as xrv_int.
	/// </summary>
	public enum XmlRpcValueType {xrv_int, xrv_boolean, xrv_string, xrv_double, xrv_datetime, xrv_base64};

    public class XmlRpcToolkit
	{
		public XmlRpcToolkit()
		{
		}

		/// <summary>
		/// Four-digit year, month and day, a literal T, then 24-hour time separated by colons, with
		/// no time zone part.
		/// </summary>
		public static readonly string ISO8601Format = "yyyyMMdd'T'HH:mm:ss";

		//creates a <param> XML element and inner <value> element with the XmlRpc value type.  Builds the param value based on the param string
		public static XmlNode CreateParam(XmlRpcParam xmlRpcParam,XmlDocument doc)
		{
			// Nests the text in a type element, inside value, inside param; a param with Value
			// "42" and xrv_int gives <param><value><int>42</int></value></param>.
			XmlNode nodeParam = doc.CreateElement("param");
			XmlNode nodeValue = doc.CreateElement("value");
			XmlNode nodeValueType = doc.CreateElement(XmlRpcToolkit.GetXmlRpcValueTypeString(xmlRpcParam.ValueType));
			XmlNode nodeText = doc.CreateTextNode(xmlRpcParam.Value);
			nodeValueType.AppendChild(nodeText);
			nodeValue.AppendChild(nodeValueType);
			nodeParam.AppendChild(nodeValue);
			return nodeParam;
		}

		//creates a <member> XML element with name value and value value of blog entry. 
		//used for building xml strings for populating xml rpc structures
		public static XmlNode CreateMember(XmlRpcMember xmlRpcMember,XmlDocument doc)
		{
			// The value text is written as given and never converted, so it must already be in the
			// XML-RPC text form of its type.
			XmlNode nodeMember = doc.CreateElement("member");
			XmlNode nodeName = doc.CreateElement("name");
			XmlNode nodeText = doc.CreateTextNode(xmlRpcMember.Name);
			XmlNode nodeValue = doc.CreateElement("value");
			XmlNode nodeValueTypeElement = doc.CreateElement(XmlRpcToolkit.GetXmlRpcValueTypeString(xmlRpcMember.ValueType));
			XmlNode nodevalueText = doc.CreateTextNode(xmlRpcMember.Value);
			nodeValueTypeElement.AppendChild(nodevalueText);
			nodeValue.AppendChild(nodeValueTypeElement);
			nodeName.AppendChild(nodeText);
			nodeMember.AppendChild(nodeName);
			nodeMember.AppendChild(nodeValue);
			return nodeMember;
		}

		/// <summary>
		/// Every item gets the same type element; Values {"a","b"} as strings give
		/// &lt;data&gt;&lt;value&gt;&lt;string&gt;a&lt;/string&gt;&lt;/value&gt;&lt;value&gt;&lt;string&gt;b&lt;/string&gt;&lt;/value&gt;&lt;/data&gt;,
		/// and null Values leave an empty data element.
		/// </summary>
		public static XmlNode CreateMemberArray(XmlRpcMemberArray xmlRpcMemberArray,XmlDocument doc)
		{
			XmlNode nodeMember = doc.CreateElement("member");
			XmlNode nodeName = doc.CreateElement("name");
			XmlNode nodeText = doc.CreateTextNode(xmlRpcMemberArray.Name);
			XmlNode nodeValue = doc.CreateElement("value");
			XmlNode nodeValueArray = doc.CreateElement("array");
			XmlNode nodeData = doc.CreateElement("data");
			if(xmlRpcMemberArray.Values != null)
			{
				foreach(string sValue in xmlRpcMemberArray.Values)
				{
					XmlNode nodeValueElement = doc.CreateElement("value");
					XmlNode nodeValueTypeElement = doc.CreateElement(XmlRpcToolkit.GetXmlRpcValueTypeString(xmlRpcMemberArray.ValueType));
					XmlNode nodevalueText = doc.CreateTextNode(sValue);
					nodeValueTypeElement.AppendChild(nodevalueText);
					nodeValueElement.AppendChild(nodeValueTypeElement);
					nodeData.AppendChild(nodeValueElement);
				}
			}
			nodeValueArray.AppendChild(nodeData);
			nodeValue.AppendChild(nodeValueArray);
			nodeName.AppendChild(nodeText);
			nodeMember.AppendChild(nodeName);
			nodeMember.AppendChild(nodeValue);
			return nodeMember;
		}

		/// <summary>
		/// Nested members are built with CreateMember, so each struct entry holds a scalar value;
		/// null StructMembers give an empty struct element.
		/// </summary>
		public static XmlNode CreateMemberStruct(XmlRpcMemberStruct xmlRpcMemberStruct,XmlDocument doc)
		{
			XmlNode nodeMember = doc.CreateElement("member");
			XmlNode nodeName = doc.CreateElement("name");
			XmlNode nodeText = doc.CreateTextNode(xmlRpcMemberStruct.Name);
			XmlNode nodeValue = doc.CreateElement("value");
			XmlNode nodeValueStruct = doc.CreateElement("struct");
			if(xmlRpcMemberStruct.StructMembers != null)
			{
				foreach(XmlRpcMember member in xmlRpcMemberStruct.StructMembers)
					nodeValueStruct.AppendChild(CreateMember(member,doc));
			}
			nodeValue.AppendChild(nodeValueStruct);
			nodeName.AppendChild(nodeText);
			nodeMember.AppendChild(nodeName);
			nodeMember.AppendChild(nodeValue);
			return nodeMember;
		}

		//create a methodCall element with the given method name
		//need to add the params and close it when using it
		public static XmlNode CreateMethodCall(string methodName,XmlDocument doc)
		{
			XmlNode nodeMethodCall = doc.CreateElement("methodCall");
			XmlNode nodeMethodName = doc.CreateElement("methodName");
			XmlNode nodeText = doc.CreateTextNode(methodName);
			nodeMethodName.AppendChild(nodeText);
			nodeMethodCall.AppendChild(nodeMethodName);
			return nodeMethodCall;
		}

		//send XML RPC post to server at url with data being the method request text.
		public static string SendXmlRpcRequest(string url,string request, StringWriter swInput, StringWriter swOutput)
		{
			// The request is recorded before any network call, so it is captured even when sending
			// fails.
			if (swInput != null)
				swInput.Write(request);
			HttpWebRequest httpRequest = (HttpWebRequest)(WebRequest.Create(url));

			httpRequest.Method="POST";
			httpRequest.ContentType="text/xml";

			// Closing the writer also closes the request stream, which finishes the body before
			// GetResponse is called.
			Stream stmRequest = httpRequest.GetRequestStream();
			StreamWriter swStream = new StreamWriter(stmRequest);
			swStream.Write(request);
			swStream.Flush();
			swStream.Close();

			HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
			// A response whose status is not 200 is raised as a plain Exception carrying the
			// status description.
			if(httpResponse.StatusCode != HttpStatusCode.OK)
			{
				throw new Exception(httpResponse.StatusDescription);
			}
			StreamReader respStream = new StreamReader(httpResponse.GetResponseStream());
			string sXMLRPCResponse = respStream.ReadToEnd();
			respStream.Close();
			// The reply is recorded before it is parsed, so fault and malformed replies are
			// captured too.
			if (swOutput != null)
				swOutput.Write(sXMLRPCResponse);

			XmlDocument xdocXMLRPCResponse = new XmlDocument();
			// With no resolver, loading the reply does not fetch external DTDs or entities.
			xdocXMLRPCResponse.XmlResolver = null;
			xdocXMLRPCResponse.LoadXml(sXMLRPCResponse);
			// The // path finds a fault element at any depth; without one the raw reply text is
			// returned and the caller must parse it again.
			XmlNode xnodeFault = xdocXMLRPCResponse.SelectSingleNode("//fault");
			if (xnodeFault != null)
				throw XmlRpcToolkit.ParseFault(xnodeFault);

			return sXMLRPCResponse;
			
		}

		public static XmlRpcMember[] GetStructMembers(XmlNode xnStruct)
		{
			// Only direct member children are read, in document order.
			ArrayList alMembers = new ArrayList();
			XmlNodeList xnlMembers = xnStruct.SelectNodes("member");
			foreach(XmlNode xnMember in xnlMembers)
				alMembers.Add(XmlRpcToolkit.ParseMember(xnMember));
			return (XmlRpcMember[])alMembers.ToArray(typeof(XmlRpcMember));
		}

		public static XmlRpcMember ParseMember(XmlNode xnMember)
		{
			XmlRpcMember xrpcMemberNew = new XmlRpcMember();
			xrpcMemberNew.Name = XmlRpcToolkit.GetStringValueFromNode("name",xnMember);
			XmlNode xnValue = xnMember.SelectSingleNode("value");
			string sValue;
			XmlRpcValueType valueType;
			XmlRpcToolkit.ParseValue(xnValue,out sValue,out valueType);
			xrpcMemberNew.Value = sValue;
			xrpcMemberNew.ValueType = valueType;
			return xrpcMemberNew;
		}

		public static void ParseValue(XmlNode xnValue, out string sValue,out XmlRpcValueType valueType)
		{
			// These defaults stand when the value node is missing or empty, so both cases read as
			// an empty string.
			sValue = "";
			valueType = XmlRpcValueType.xrv_string;
			if(xnValue != null)
			{
				if(xnValue.HasChildNodes)
				{
					// With a type element, <value><i4>7</i4></value> gives xrv_int and "7"; an
					// element with no leading text, such as a struct or array, gives an empty
					// value.
					if(xnValue.FirstChild.NodeType == XmlNodeType.Element)
					{
						valueType = XmlRpcToolkit.GetValueType(xnValue.FirstChild.Name);
						if(xnValue.FirstChild.HasChildNodes)
						{
							if(xnValue.FirstChild.FirstChild.NodeType == XmlNodeType.Text)
								sValue = xnValue.FirstChild.FirstChild.Value;
						}
					}
					else if(xnValue.FirstChild.NodeType == XmlNodeType.Text)
						sValue = xnValue.FirstChild.Value;
				}
			}
		}

		public static XmlRpcParam ParseParam(XmlNode xnParam)
		{
			XmlRpcParam xrpcParam = new XmlRpcParam();
			// A param with no value child yields an empty string of type xrv_string.
			XmlNode xnValue = xnParam.SelectSingleNode("value");
			string sValue;
			XmlRpcValueType xrvtValueType;
			XmlRpcToolkit.ParseValue(xnValue,out sValue,out xrvtValueType);
			xrpcParam.Value = sValue;
			xrpcParam.ValueType = xrvtValueType;
			return xrpcParam;
		}

		public static XmlRpcFaultException ParseFault(XmlNode xnFault)
		{
			// The // path searches from the document root, so the first struct in the whole
			// document is read, not just one inside this fault.
			XmlNode xnStruct = xnFault.SelectSingleNode("//struct");
			XmlRpcMember[] members = XmlRpcToolkit.GetStructMembers(xnStruct);
			string faultCode = "";
			string faultString = "";
			foreach(XmlRpcMember member in members)
			{
				// Names are compared case-sensitively; other members are ignored and a missing one
				// leaves its field empty.
				if(member.Name.Equals("faultCode"))
					faultCode = member.Value;
				else if(member.Name.Equals("faultString"))
					faultString = member.Value;
			}
			// The fault string also becomes the exception's Message.
			return new XmlRpcFaultException(faultCode,faultString);
		}

		private static XmlRpcValueType GetValueType(string valueName)
		{
			XmlRpcValueType value= XmlRpcValueType.xrv_string;
			// Both "int" and "i4" map to xrv_int, and any unlisted name, such as struct or array,
			// falls back to xrv_string.
			if(valueName.Equals("int") || valueName.Equals("i4"))
				value= XmlRpcValueType.xrv_int;
			else if(valueName.Equals("boolean"))
				value  = XmlRpcValueType.xrv_boolean;
			else if(valueName.Equals("string"))
				value = XmlRpcValueType.xrv_string;
			else if(valueName.Equals("double"))
				value = XmlRpcValueType.xrv_double;
			else if(valueName.Equals("dateTime.iso8601"))
				value = XmlRpcValueType.xrv_datetime;
			else if(valueName.Equals("base64"))
				value = XmlRpcValueType.xrv_base64;
			return value;
		}

		private static string GetStringValueFromNode(string nodeName, XmlNode xnParentNode)
		{
			string sValue = "";
			// Returns the text of the first name child, or an empty string when that child is
			// absent, empty or starts with a non-text node.
			XmlNode xnFind = xnParentNode.SelectSingleNode("name");
			if(xnFind != null && xnFind.HasChildNodes)
				if(xnFind.FirstChild.NodeType == XmlNodeType.Text)
					sValue = xnFind.FirstChild.Value;
			return sValue;
		}

		private static string GetXmlRpcValueTypeString(XmlRpcValueType valueType)
		{
			string sReturn = "";
			// Each enum member has exactly one name, so a value read from an i4 element is written
			// back as int.
			switch(valueType)
			{
				case XmlRpcValueType.xrv_base64:
					sReturn = "base64";
					break;
				case XmlRpcValueType.xrv_boolean:
					sReturn = "boolean";
					break;
				case XmlRpcValueType.xrv_datetime:
					sReturn = "dateTime.iso8601";
					break;
				case XmlRpcValueType.xrv_double:
					sReturn = "double";
					break;
				case XmlRpcValueType.xrv_string:
					sReturn = "string";
					break;
				case XmlRpcValueType.xrv_int:
					sReturn = "int";
					break;
			}
			return sReturn;
		}
	}

	/// <summary>
	/// One named scalar value of a struct, used both to build member nodes and to hold parsed ones.
	/// </summary>
	public class XmlRpcMember
	{
		private string sName;
		private string sValue;
		private XmlRpcValueType valueType;

		public XmlRpcMember()
		{
			// Unlike the other holder types, this constructor sets empty strings and xrv_string
			// instead of leaving null fields and xrv_int.
			this.sName = "";
			this.sValue = "";
			this.valueType = XmlRpcValueType.xrv_string;
		}

		public XmlRpcMember(string memberName, string memberValue,XmlRpcValueType valueType)
		{
			this.sName = memberName;
			this.sValue = memberValue;
			this.valueType = valueType;
		}

		/// <summary>
		/// A member built without a type is written as a string element.
		/// </summary>
		public XmlRpcMember(string memberName,string memberValue)
		{
			this.sName = memberName;
			this.sValue = memberValue;
			this.valueType = XmlRpcValueType.xrv_string;
		}
		public string Name {get{return sName;} set{sName = value;}}
		public string Value {get{return sValue;} set{sValue = value;}}
		public XmlRpcValueType ValueType {get{return valueType;} set{valueType = value;}}
	}

	/// <summary>
	/// A named array whose items all share one value type.
	/// </summary>
	public class XmlRpcMemberArray
	{
		private string sName;
		private string[] sValues;
		private XmlRpcValueType valueType;

		public XmlRpcMemberArray()
		{
		}

		public XmlRpcMemberArray(string name, string[] values,XmlRpcValueType valueType)
		{
			this.sName = name;
			this.sValues = values;
			this.valueType = valueType;
		}

		public string Name {get{return sName;} set{sName = value;}}
		public string[] Values {get{return sValues;} set{sValues = value;}}
		public XmlRpcValueType ValueType {get{return valueType;} set{valueType = value;}}
	}

	/// <summary>
	/// A named struct member whose own members are scalar XmlRpcMember entries.
	/// </summary>
	public class XmlRpcMemberStruct
	{
		private string sName;
		private XmlRpcMember[] structMembers;

		public XmlRpcMemberStruct()
		{
		}

		public XmlRpcMemberStruct(string name, XmlRpcMember[] structMembers)
		{
			this.sName = name;
			this.structMembers = structMembers;
		}

		public string Name {get{return sName;} set{sName = value;}}
		public XmlRpcMember[] StructMembers {get{return structMembers;} set{structMembers = value;}}
	}

	public class XmlRpcParam
	{
		private string sValue;
		private XmlRpcValueType valueType;

		/// <summary>
		/// Leaves Value null and ValueType at xrv_int.
		/// </summary>
		public XmlRpcParam()
		{
		}

		public XmlRpcParam(string paramValue, XmlRpcValueType valueType)
		{
			this.sValue = paramValue;
			this.valueType = valueType;
		}

		public string Value {get{return sValue;} set{sValue = value;}}
		public XmlRpcValueType ValueType {get{return valueType;} set{valueType = value;}}
	}

	/// <summary>
	/// Carries the faultCode and faultString members of an XML-RPC fault reply, both as strings.
	/// </summary>
	public class XmlRpcFaultException : Exception
	{
		private string sFaultCode;
		private string sFaultString;

		public XmlRpcFaultException()
		{
		}
		public XmlRpcFaultException(string faultCode,string faultString) : base (faultString)
		{
			sFaultCode = faultCode;
			sFaultString = faultString;
		}

		public string FaultCode{get{return sFaultCode;} set{sFaultCode = value;}}
		public string FaultString{get{return sFaultString;} set{sFaultString = value;}}
	}
}
