/*
 * Runs the same round trips through DataObjectXMLStream, reusing Fill and AssertSame, this time
 * with bulk bytes included in the comparison. Further tests cover the minimal output that names
 * attributes without representations, the stylesheet instruction and DTD validation, and parent
 * and ROID restoration. A final test checks that malformed XML throws FailException.
 */
using System.IO;
using System.Xml;
using Xunit;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Config;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Dict = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary.Dictionary;
using DOT = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit;

public class XmlStreamTests
{
  [Fact]
  public void DataObjectsRoundTripThroughAString()
  {
    IDataObject image = TextStreamTests.Fill( DOT.CreateDataObject( (string)null ) );
    string xml = DataObjectXMLStream.WriteDataObjectToXMLString( image, Dict.DICOMDictionary, null );
    // Full output gives each Attribute element its tag, name and both representations as XML
    // attributes.
    Assert.Contains( "<Attribute tag=\"0x00100010\" name=\"PatientName\" pmsVR=\"IString\" dicomVR=\"PN\">", xml );
    IDataObject read = DataObjectXMLStream.ReadDataObjectFromXMLString( xml, null );
    // withBulk is true because XML output carries the bulk bytes, unlike the text "~".
    TextStreamTests.AssertSame( image, read, true );
    // a null dictionary means the complete multi dictionary: it gives the representations of attributes not held
    Assert.Equal( Dict.DICOMDictionary[0x00080060].DICOMRepresentation, ( (IDataObjectDictionaryAccess)read ).GetDICOMRepresentation( 0x00080060 ) );
    Assert.Null( DataObjectXMLStream.ReadDataObjectFromXMLString( null, null ) );
  }

  [Fact]
  public void DataObjectsRoundTripThroughAStream()
  {
    IDataObject image = TextStreamTests.Fill( DOT.CreateDataObject( (string)null ) );
    MemoryStream stream = new MemoryStream();
    // MemoryStream.ToArray still returns the written bytes even if the writer closed the stream.
    DataObjectXMLStream.WriteDataObjectToXMLFile( image, null, stream, null );
    TextStreamTests.AssertSame( image, DataObjectXMLStream.ReadDataObjectsFromXMLStream( new MemoryStream( stream.ToArray() ), null ), true );
    IHierarchicalDataObject hierarchical = TextStreamTests.Fill( DOT.CreateHierarchicalDataObject( (string)null ) );
    stream = new MemoryStream();
    DataObjectXMLStream.WriteHierarchicalDataObjectToXMLFile( hierarchical, null, stream, null );
    IHierarchicalDataObject read = DataObjectXMLStream.ReadHierarchicalDataObjectFromXMLStream( new MemoryStream( stream.ToArray() ), null );
    TextStreamTests.AssertSame( hierarchical, read, true );
    // The parent of the nested single object at tag 23 must be the read root.
    Assert.Same( read, ( (IHierarchicalDataObject)DOT.GetDataObjectValue( read, 23 ) ).Parent );
  }

  [Fact]
  public void MinimalOutputNamesAttributesAndIsReadBackWithTheDictionary()
  {
    IDataObject image = DataObjectTests.CreateImage();
    string file = Path.GetTempFileName();
    // The two flags select the form the assertions check: elements carry only a name, with no
    // representations and no DOCTYPE.
    DataObjectXMLStream.WriteDataObjectToXMLFile( image, Dict.DICOMDictionary, file, null, true, false );
    string xml = File.ReadAllText( file );
    Assert.Contains( "<Attribute name=\"PatientName\">", xml );
    Assert.DoesNotContain( "pmsVR", xml );
    Assert.DoesNotContain( "DOCTYPE", xml );
    IDataObject read;
    using ( Stream stream = File.OpenRead( file ) )
    {
      // The dictionary turns each name back into a tag and a representation.
      read = DataObjectXMLStream.ReadDataObjectsFromXMLStream( stream, Dict.DICOMDictionary );
    }
    Assert.Equal( image.AttributeTags, read.AttributeTags );
    // "512" is parsed as UInt16 only because the dictionary says so.
    Assert.Equal( 512, DOT.GetUInt16Value( read, 0x00280010 ) );
    Assert.Equal( "1.2.3.1", DOT.GetStringValue( DOT.GetDataObjectArrayValue( read, 0x00081140 )[1], 0x00081155 ) );
    Assert.True( read.HasAttribute( 0x7FE00010 ) );
    // Minimal output keeps the bulk attribute but not its bytes.
    Assert.Null( DOT.GetBulkDataValue( read, 0x7FE00010 ) );

    // names the CONFIG and DICOM models share come back under the same tag
    IDataObject localSystem = DOT.CopyDataObject( ConfigAccessLayer.LocalSystem, Dict.ConfigDictionary, "DEFAULT" );
    DataObjectXMLStream.WriteDataObjectToXMLFile( localSystem, null, file, null, true, false );
    using ( Stream stream = File.OpenRead( file ) )
    {
      Assert.Equal( localSystem.AttributeTags, DataObjectXMLStream.ReadDataObjectsFromXMLStream( stream, null ).AttributeTags );
    }
  }

  [Fact]
  public void StyleSheetAndDTDAreWrittenAndTheOutputIsValid()
  {
    string xml = DataObjectXMLStream.WriteDataObjectToXMLString( TextStreamTests.Fill( DOT.CreateDataObject( (string)null ) ), null, "view.xsl" );
    Assert.Contains( "<?xml-stylesheet type=\"text/xsl\" href=\"view.xsl\"?>", xml );
    Assert.Contains( "<!DOCTYPE DataObject [", xml );
    // With DTD validation and no event handler, XmlReader throws on the first error, so reading
    // the document to its end validates all of it.
    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, ValidationType = ValidationType.DTD };
    using ( XmlReader reader = XmlReader.Create( new StringReader( xml ), settings ) )
    {
      while ( reader.Read() )
      {
      }
    }
    // A null stylesheet argument writes no stylesheet instruction.
    Assert.DoesNotContain( "xml-stylesheet", DataObjectXMLStream.WriteDataObjectToXMLString( DOT.CreateDataObject( (string)null ), null, null ) );
  }

  [Fact]
  public void HierarchicalReadsGiveParentsAndPersistentReadsTheROID()
  {
    IHierarchicalDataObject hierarchical = TextStreamTests.Fill( DOT.CreateHierarchicalDataObject( (string)null ) );
    IHierarchicalDataObject read = DataObjectXMLStream.ReadHierarchicalDataObjectFromXMLString(
      DataObjectXMLStream.WriteHierarchicalDataObjectToXMLString( hierarchical, null, null ), null );
    // The typed array item at index 0 gets the root as its Parent.
    Assert.Same( read, ( (IHierarchicalDataObject)DOT.GetDataObjectArrayValue( read, 0x00081140 )[0] ).Parent );

    IPersistentDataObject persistent = TextStreamTests.Fill( DOT.CreatePersistentDataObject( (string)null ) );
    ( (IPersistentDataObjectInit)persistent ).ROID = "roid-7";
    DOT.SetDataObjectValue( persistent, 24, TextStreamTests.Series() );
    string xml = DataObjectXMLStream.WritePersistentDataObjectToXMLString( persistent, null, null );
    IPersistentDataObject readPersistent = DataObjectXMLStream.ReadPersistentDataObjectFromXMLStream(
      new MemoryStream( System.Text.Encoding.UTF8.GetBytes( xml ) ), null );
    Assert.Equal( "roid-7", readPersistent.ROID );
    Assert.Equal( "ROID-3", ( (IPersistentDataObject)DOT.GetDataObjectValue( readPersistent, 24 ) ).ROID );
    MemoryStream stream = new MemoryStream();
    // Writing to a stream must keep the ROID just as string output does.
    DataObjectXMLStream.WritePersistentDataObjectToXMLFile( persistent, null, stream, null );
    readPersistent = DataObjectXMLStream.ReadPersistentDataObjectFromXMLStream( new MemoryStream( stream.ToArray() ), null );
    Assert.Equal( "roid-7", readPersistent.ROID );
    TextStreamTests.AssertSame( persistent, readPersistent, true );
  }

  [Fact]
  public void MalformedXmlFails()
  {
    // The inputs are: an unclosed root, a wrong root element, an Attribute with neither tag nor
    // name, a bare tag 0x00090001, and "x" given as an IUInt16 value.
    foreach ( string xml in new[] { "<DataObject>", "<Other/>", "<DataObject><Attribute/></DataObject>",
      "<DataObject><Attribute tag=\"0x00090001\"><Value>1</Value></Attribute></DataObject>",
      "<DataObject><Attribute tag=\"0x00280010\" pmsVR=\"IUInt16\"><Value>x</Value></Attribute></DataObject>" } )
    {
      Assert.Throws<FailException>( () => DataObjectXMLStream.ReadDataObjectFromXMLString( xml, Dict.DICOMDictionary ) );
    }
    // XML that is not well formed fails as FailException, not as an XmlException.
    Assert.Throws<FailException>( () => DataObjectXMLStream.ReadHierarchicalDataObjectFromXMLString( "<x", null ) );
  }
}
