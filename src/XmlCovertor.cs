/*
 * Converts objects to and from XML strings with XmlSerializer for a caller-supplied Type, passing
 * through UTF-8 bytes in memory streams. Serializing writes through an XmlTextWriter into a
 * MemoryStream and decodes its bytes; deserializing encodes the string and reads it back with an
 * XmlReader.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.Xml;

/// <summary>	
/// 字串與實例編碼解碼
/// </summary>
public class XmlCovertor
{
	private const string END_STR = "\n\0";

	public string serializeObject(object pObject,Type ty)
	{
		string XmlizedString = null;
		MemoryStream memoryStream = new MemoryStream();
		XmlSerializer xs = new XmlSerializer(ty);
		XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
		xs.Serialize(xmlTextWriter, pObject);
		// BaseStream is the same memory stream; ToArray copies all written bytes whatever the
		// stream position.
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
		return XmlizedString;
	}

	//反序列化物件
	public object deserializeObject(string pXmlizedString,Type ty)
	{
		XmlSerializer xs = new XmlSerializer(ty);
		MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
		XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
		XmlReaderSettings readerSettings = new XmlReaderSettings();
		readerSettings.XmlResolver = null;
		// The reader has external resource resolution turned off; the result is typed object, so
		// callers cast it to ty.
		return xs.Deserialize(XmlReader.Create(memoryStream, readerSettings));
	}
	
	public string UTF8ByteArrayToString(Byte[] characters) 
	{     
		UTF8Encoding encoding = new UTF8Encoding();
		String constructedString = encoding.GetString(characters);
		return (constructedString);
	}
	
	public Byte[] StringToUTF8ByteArray(String pXmlString) 
	{
		
		UTF8Encoding encoding = new UTF8Encoding();
		Byte[] byteArray = encoding.GetBytes(pXmlString);
		return (byteArray);
	}
	

}
