/*
 * Writes a data object as an XML document and reads such a document back, using the same
 * AttributeRecord and word formatting as the text form. WriteDataObject builds an XDocument with
 * an optional stylesheet instruction and internal DTD. The recursive Element method turns each
 * attribute's record into an Attribute element, and the document is saved through an indenting
 * XmlWriter. Read loads the whole document and walks it with ReadObject, which reads nested
 * DataObject elements before gathering Value elements. It then stores either the nested objects or
 * the parsed values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Zentevik.EvvaVex.Private.Base.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;

namespace Zentevik.EvvaVex.Private.Base.DataAccess.Streamer
{
  /// <summary>
  /// Streams data objects as XML: a DataObject element (type, roid) holds an Attribute element an attribute
  /// (tag, name, pmsVR, dicomVR), which holds a Value element a value, or the nested DataObject elements,
  /// or nothing for no value. Values are written as the text streamer writes them.
  /// </summary>
  public class DataObjectXmlStreamer : DataObjectStreamer, IDataObjectOutputXMLWriter
  {
    /// <summary>
    /// The internal DTD written with IsWritingDTD.
    /// </summary>
    private const string Dtd = @"
<!ELEMENT DataObject (Attribute*)>
<!ATTLIST DataObject type CDATA #IMPLIED roid CDATA #IMPLIED>
<!ELEMENT Attribute (Value*, DataObject*)>
<!ATTLIST Attribute tag CDATA #IMPLIED name CDATA #IMPLIED pmsVR CDATA #IMPLIED dicomVR CDATA #IMPLIED>
<!ELEMENT Value (#PCDATA)>
<!ATTLIST Value null (true) #IMPLIED>
";

    /// <summary>
    /// Used as the href of an xml-stylesheet instruction placed before the root; null writes none.
    /// </summary>
    private string styleSheet;
    /// <summary>
    /// On by default; reading ignores the DTD whatever this is set to.
    /// </summary>
    private bool isWritingDTD = true;

    public string StyleSheet { set { styleSheet = value; } }

    public bool IsWritingDTD { set { isWritingDTD = value; } }

    public override void WriteDataObject( TextWriter writer, IDataObject dataObject )
    {
      XDocument document = new XDocument();
      if ( styleSheet != null )
      {
        // The stylesheet text goes into the href exactly as it was set.
        document.Add( new XProcessingInstruction( "xml-stylesheet", "type=\"text/xsl\" href=\"" + styleSheet + "\"" ) );
      }
      if ( isWritingDTD )
      {
        // The DOCTYPE names DataObject, the root element, and carries Dtd as its internal subset.
        document.Add( new XDocumentType( "DataObject", null, null, Dtd ) );
      }
      document.Add( Element( dataObject ) );
      // Entitize writes line breaks that XML reading would normalise as character entities, so a
      // value holding "\r\n" reads back unchanged. Disposing the XmlWriter flushes it, and the
      // given writer stays open.
      using ( XmlWriter xml = XmlWriter.Create( writer, new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize } ) )
      {
        document.Save( xml );
      }
    }//method WriteDataObject

    protected override IDataObject Read( TextReader reader, DataObject.DataObject root, Func<DataObject.DataObject> createNested )
    {
      // DtdProcessing.Ignore lets a document with the DOCTYPE written under IsWritingDTD load,
      // since the default setting rejects any DTD.
      XDocument document = XDocument.Load( XmlReader.Create( reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore } ) );
      return ReadObject( document.Root, root, createNested );
    }

    private XElement Element( IDataObject dataObject )
    {
      // A null type is written as an empty type attribute, which ReadObject turns back into null;
      // an empty type therefore also reads as null.
      XElement element = new XElement( "DataObject", new XAttribute( "type", dataObject.Type ?? "" ) );
      IPersistentDataObject persistent = dataObject as IPersistentDataObject;
      if ( ( persistent != null ) && ( persistent.ROID != null ) )
      {
        element.Add( new XAttribute( "roid", persistent.ROID ) );
      }
      foreach ( uint tag in dataObject.AttributeTags )
      {
        AttributeRecord record = Describe( dataObject, tag );
        XElement attribute = new XElement( "Attribute" );
        if ( isWritingTagNumber || ( record.Name == null ) )
        {
          attribute.Add( new XAttribute( "tag", TagWord( tag ) ) );
        }
        if ( record.Name != null )
        {
          attribute.Add( new XAttribute( "name", record.Name ) );
        }
        if ( isWritingRepresentation )
        {
          attribute.Add( new XAttribute( "pmsVR", PmsName( record.PmsVR ) ), new XAttribute( "dicomVR", DicomName( record.DicomVR ) ) );
        }
        // Each word becomes one Value element. A null word gets null="true", which keeps it apart
        // from an empty string, written as an empty Value.
        foreach ( string word in record.Words ?? new string[0] )
        {
          attribute.Add( ( word == null ) ? new XElement( "Value", new XAttribute( "null", "true" ) ) : new XElement( "Value", word ) );
        }
        // Nested objects become DataObject elements inside the Attribute, written recursively.
        foreach ( IDataObject nested in record.Nested ?? new IDataObject[0] )
        {
          attribute.Add( Element( nested ) );
        }
        element.Add( attribute );
      }
      return element;
    }//method Element

    private IDataObject ReadObject( XElement element, DataObject.DataObject dataObject, Func<DataObject.DataObject> createNested )
    {
      if ( element.Name != "DataObject" )
      {
        throw new FailException( "Expected a DataObject element, not " + element.Name );
      }
      string type = (string)element.Attribute( "type" );
      dataObject = Init( dataObject, createNested, String.IsNullOrEmpty( type ) ? null : type, (string)element.Attribute( "roid" ) );
      foreach ( XElement attribute in element.Elements( "Attribute" ) )
      {
        string tagWord = (string)attribute.Attribute( "tag" );
        string name = (string)attribute.Attribute( "name" );
        if ( ( tagWord == null ) && ( name == null ) )
        {
          throw new FailException( "An Attribute element without tag and name" );
        }
        // The tag wins when both are given; the name is looked up only when the tag is missing.
        uint tag = ( tagWord != null ) ? DataDictionaryFactory.ParseTag( tagWord ) : TagOf( name );
        int pmsVR, dicomVR;
        // A missing pmsVR attribute reads as null, so the dictionary then supplies both
        // representations.
        GetRepresentations( tag, (string)attribute.Attribute( "pmsVR" ), (string)attribute.Attribute( "dicomVR" ), out pmsVR, out dicomVR );
        List<IDataObject> nested = new List<IDataObject>();
        // Nested objects are read first, in document order, each made by Init from createNested or
        // as persistent when it has a roid.
        foreach ( XElement nestedElement in attribute.Elements( "DataObject" ) )
        {
          nested.Add( ReadObject( nestedElement, null, createNested ) );
        }
        List<string> values = new List<string>();
        foreach ( XElement value in attribute.Elements( "Value" ) )
        {
          values.Add( ( (string)value.Attribute( "null" ) == "true" ) ? null : value.Value );
        }
        // Nested objects are stored only for a data object representation with at least one child
        // DataObject. An Attribute with neither DataObject nor Value children stores no value, so
        // a data object array written with no entries reads back as no value.
        if ( IsDataObject( pmsVR ) && ( nested.Count > 0 ) )
        {
          dataObject.SetDataObject( tag, pmsVR, dicomVR, nested.ToArray() );
        }
        else
        {
          // No Value elements means no value; otherwise the collected words are parsed by
          // representation.
          SetValues( dataObject, tag, pmsVR, dicomVR, ( values.Count > 0 ) ? values : null );
        }
      }
      return dataObject;
    }//method ReadObject
  }//class DataObjectXmlStreamer
}//namespace
