/*
 * Tests that data objects come back unchanged after a round trip through the plain-text format of
 * DataObjectTextStream, using strings, files and streams, for plain, hierarchical and persistent
 * objects. Fill builds one object with many value kinds, a nested array, a nested single object
 * and bulk data. AssertSame compares the tags, both stored representation codes and the value
 * strings of two such objects. The XML tests reuse both helpers. Other tests check the exact lines
 * the writer emits, reading or skipping of bulk bytes, and that malformed text throws
 * FailException.
 */
using System;
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.DataAccess.Bulk;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;
using Dict = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary.Dictionary;
using DOT = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit;

public class TextStreamTests
{
  /// <summary>Fills a data object with every PMS representation, a nested array and a bulk data attribute.</summary>
  internal static T Fill<T>( T o ) where T : IDataObject
  {
    ( (IPkgDataObject)o ).Init( "Image", Dict.DICOMDictionary );
    // Tags 1 to 24 are bare numbers, each holding one value kind. The values sit at edges where
    // lossy formatting would show: 4000000000u is above Int32.MaxValue, -10000000000L is below
    // Int32.MinValue, and 0.1f has no exact binary form.
    DOT.SetByteArrayValue( o, 1, new byte[] { 0, 255 } );
    DOT.SetInt16Value( o, 2, -2 );
    DOT.SetInt16ArrayValue( o, 3, new short[] { -3, 3 } );
    DOT.SetUInt16Value( o, 4, 4 );
    DOT.SetUInt16ArrayValue( o, 5, new ushort[] { 5, 6 } );
    DOT.SetInt32Value( o, 6, -6 );
    DOT.SetInt32ArrayValue( o, 7, new[] { 7, -7 } );
    DOT.SetUInt32Value( o, 8, 4000000000u );
    DOT.SetUInt32ArrayValue( o, 9, new[] { 9u } );
    DOT.SetInt64Value( o, 10, -10000000000L );
    DOT.SetInt64ArrayValue( o, 11, new[] { 11L, 12L } );
    DOT.SetSingleValue( o, 12, 0.1f );
    DOT.SetSingleArrayValue( o, 13, new[] { 1e-20f, 3f } );
    DOT.SetDoubleValue( o, 14, 0.1 );
    DOT.SetDoubleArrayValue( o, 15, new[] { Math.PI, -1e300 } );
    // The name holds a quote, a backslash, LF, CR and CRLF, so the text writer must escape all of
    // them. AssertSame checks the string verbatim.
    DOT.SetStringValue( o, 0x00100010, "Doe^John \"Q\" \\ x\ny\rz\r\n", 14 );
    // A null entry and an empty entry must stay distinct after reading.
    DOT.SetStringArrayValue( o, 17, new[] { "a b", null, "" } );
    DOT.SetDataROIDValue( o, 18, "roid-18" );
    DOT.SetDataROIDArrayValue( o, 19, new[] { "r1", "r2" } );
    // The attribute is kept with a null value, so the round trip must carry an attribute that has
    // no value.
    DOT.SetStringValue( o, 0x00100020, null );
    DOT.SetByteArrayValue( o, 21, new byte[] { 21 }, 12 );
    // The item is typed, and AssertSame checks that this type survives. The second array entry is
    // untyped and empty; the file test uses it at index 1 for its parent check.
    IDataObject item = DOT.CreateDataObject( "ReferencedImageItem", Dict.DICOMDictionary, (string)null );
    DOT.SetStringValue( item, 0x00081155, "1.2.3" );
    DOT.SetDataObjectArrayValue( o, 0x00081140, new[] { item, DOT.CreateDataObject( (string)null ) } );
    // Tag 23 holds a single nested object, which the hierarchical tests use to check Parent.
    DOT.SetDataObjectValue( o, 23, DOT.CreateDataObject( (string)null ) );
    // The text writer marks these three bytes with "~" and does not read them back. XML does carry
    // them, which is why the XML tests pass withBulk true.
    DOT.SetBulkDataValue( o, 0x7FE00010, new BulkData( new byte[] { 1, 2, 3 } ), 12 );
    return o;
  }

  /// <summary>Asserts that every attribute, but the bulk data, came back with its representations and values.</summary>
  internal static void AssertSame( IDataObject expected, IDataObject actual, bool withBulk )
  {
    Assert.Equal( expected.Type, actual.Type );
    // Assert.Equal compares the two tag sequences element by element, so both the order and the
    // count of tags must match.
    Assert.Equal( expected.AttributeTags, actual.AttributeTags );
    foreach ( uint tag in expected.AttributeTags )
    {
      // When bulk is excluded, the attribute must still exist (the tag lists matched above) but
      // hold a null value.
      if ( tag == 0x7FE00010 && !withBulk )
      {
        Assert.Null( actual.GetAttributeValue( tag ) );
        continue;
      }
      // The PMS and DICOM representation codes are compared separately, so a value read back under
      // a different type fails even if its string form matches.
      int expectedPms, expectedDicom, actualPms, actualDicom;
      DOT.GetStoredVRInformation( expected, tag, out expectedPms, out expectedDicom );
      DOT.GetStoredVRInformation( actual, tag, out actualPms, out actualDicom );
      Assert.Equal( expectedPms, actualPms );
      Assert.Equal( expectedDicom, actualDicom );
      Assert.Equal( DOT.GetStringRepresentationOfValue( expected.GetAttributeValue( tag ), true ),
        DOT.GetStringRepresentationOfValue( actual.GetAttributeValue( tag ), true ) );
    }
    // These direct checks assume an object built by Fill. They catch cases where both objects
    // would match each other yet differ from what Fill wrote.
    Assert.Equal( "ReferencedImageItem", DOT.GetDataObjectArrayValue( actual, 0x00081140 )[0].Type );
    Assert.Equal( "Doe^John \"Q\" \\ x\ny\rz\r\n", DOT.GetStringValue( actual, 0x00100010 ) );
    Assert.Equal( new[] { "a b", null, "" }, DOT.GetStringArrayValue( actual, 17 ) );
    Assert.Equal( 0.1f, DOT.GetSingleValue( actual, 12 ) );
    Assert.Equal( new[] { Math.PI, -1e300 }, DOT.GetDoubleArrayValue( actual, 15 ) );
  }

  [Fact]
  public void DataObjectsRoundTripThroughAString()
  {
    IDataObject image = Fill( DOT.CreateDataObject( (string)null ) );
    // Each attribute line has the form "tag name PMS-type DICOM-VR = value". For bulk data, "~"
    // takes the place of the value.
    string text = DataObjectTextStream.WriteDataObjectToTextString( image, null );
    Assert.Contains( "0x00100010 PatientName IString PN = ", text );
    Assert.Contains( "0x7FE00010 PixelData IBulkData OB ~", text );
    // The flag is false, but the text carries no bulk bytes, so AssertSame expects a null bulk
    // value.
    AssertSame( image, DataObjectTextStream.ReadDataObjectFromTextString( text, Dict.DICOMDictionary, false ), false );
    // Null text reads as null rather than failing.
    Assert.Null( DataObjectTextStream.ReadDataObjectFromTextString( null, null, false ) );
  }

  [Fact]
  public void DataObjectsRoundTripThroughAFile()
  {
    IDataObject image = Fill( DOT.CreateDataObject( (string)null ) );
    string file = Path.GetTempFileName();
    // The stream from File.Create is not disposed here, so reopening the file below relies on the
    // write having closed it.
    DataObjectTextStream.WriteDataObjectToTextFile( image, Dict.DICOMDictionary, File.Create( file ), null );
    using ( Stream stream = File.OpenRead( file ) )
    {
      AssertSame( image, DataObjectTextStream.ReadDataObjectsFromTextStream( stream, null ), false );
    }
    IHierarchicalDataObject hierarchical = Fill( DOT.CreateHierarchicalDataObject( (string)null ) );
    DataObjectTextStream.WriteHierarchicalDataObjectToTextFile( hierarchical, null, File.Create( file ), null );
    using ( Stream stream = File.OpenRead( file ) )
    {
      IHierarchicalDataObject read = DataObjectTextStream.ReadHierarchicalDataObjectFromTextStream( stream, null );
      // The hierarchical object is compared with the plain image; this works because Fill gave
      // both the same content.
      AssertSame( image, read, false );
      // Even the untyped, empty array item gets the read root as its Parent.
      Assert.Same( read, ( (IHierarchicalDataObject)DOT.GetDataObjectArrayValue( read, 0x00081140 )[1] ).Parent );
    }
  }

  /// <summary>A persistent data object read from text, to be nested in another.</summary>
  internal static IPersistentDataObject Series()
  {
    // The smallest persistent text is a header with the type and the ROID, then End.
    return DataObjectTextStream.ReadPersistentDataObjectFromTextStream( new MemoryStream(
      System.Text.Encoding.UTF8.GetBytes( "DataObject \"Series\" \"ROID-3\"\nEnd\n" ) ), null );
  }

  [Fact]
  public void HierarchicalReadsGiveParentsAndPersistentReadsTheROID()
  {
    IHierarchicalDataObject hierarchical = Fill( DOT.CreateHierarchicalDataObject( (string)null ) );
    IHierarchicalDataObject read = DataObjectTextStream.ReadHierarchicalDataObjectFromTextString(
      DataObjectTextStream.WriteHierarchicalDataObjectToTextString( hierarchical, null ), null );
    // Only nested objects get a Parent; the root read from text has none.
    Assert.Null( read.Parent );
    Assert.Same( read, ( (IHierarchicalDataObject)DOT.GetDataObjectValue( read, 23 ) ).Parent );

    IPersistentDataObject persistent = Fill( DOT.CreatePersistentDataObject( (string)null ) );
    ( (IPersistentDataObjectInit)persistent ).ROID = "ROID \"1\"";
    DOT.SetDataObjectValue( persistent, 24, Series() );
    string text = DataObjectTextStream.WritePersistentDataObjectToTextString( persistent, null );
    IPersistentDataObject readPersistent = DataObjectTextStream.ReadPersistentDataObjectFromTextStream( new MemoryStream(
      System.Text.Encoding.UTF8.GetBytes( text ) ), null );
    Assert.Equal( "ROID \"1\"", readPersistent.ROID );
    Assert.Equal( "ROID-3", ( (IPersistentDataObject)DOT.GetDataObjectValue( readPersistent, 24 ) ).ROID );
    AssertSame( persistent, readPersistent, false );
    string file = Path.GetTempFileName();
    DataObjectTextStream.WritePersistentDataObjectToTextFile( persistent, null, File.Create( file ), null );
    // Writing to a file must produce exactly the same text as writing to a string.
    Assert.Equal( text, File.ReadAllText( file ) );
  }

  [Fact]
  public void BulkBytesAreReadUnlessSkipped()
  {
    // The second attribute line gives no name and no representation, so only the dictionary can
    // supply them. The bulk value is written as hex bytes.
    string text = "DataObject \"Image\"\n0x7FE00010 PixelData IBulkData OB = 0x010203\n0x00280030 = 0.5 0.25\nEnd\n";
    IDataObject read = DataObjectTextStream.ReadDataObjectFromTextString( text, Dict.DICOMDictionary, false );
    Assert.Equal( "3{1, 2, 3}", DOT.GetStringRepresentationOfValue( DOT.GetBulkDataValue( read, 0x7FE00010 ), true ) );
    // Reading "0.5 0.25" by way of the dictionary yields a double array.
    Assert.Equal( new[] { 0.5, 0.25 }, DOT.GetDoubleArrayValue( read, 0x00280030 ) );
    // With no dictionary and the skip flag true, the bulk attribute is kept but its bytes are
    // dropped.
    read = DataObjectTextStream.ReadDataObjectFromTextString( text, null, true );
    Assert.True( read.HasAttribute( 0x7FE00010 ) );
    Assert.Null( DOT.GetBulkDataValue( read, 0x7FE00010 ) );
  }

  [Fact]
  public void TheStreamerWritesNamesRepresentationsAndBulkPerItsSettings()
  {
    IDataObject image = DataObjectTests.CreateImage();
    // The writer is created through the broker by interface name. It is then configured through
    // three separate interfaces before use.
    IDataObjectOutputTextWriter writer = (IDataObjectOutputTextWriter)DataObjectTextStream.StreamerBroker.CreateInstance( "IDataObjectOutputTextWriter" );
    ( (IDataObjectOutputStreamCtl)writer ).Dictionary = Dict.DICOMDictionary;
    ( (IDataObjectOutputStreamSettings)writer ).IsWritingRepresentation = false;
    ( (IDataObjectOutputStreamCtl)writer ).IsUsingHexForBulk = true;
    StringWriter text = new StringWriter();
    writer.WriteDataObject( text, image );
    // With representations turned off, each line shrinks to "tag = value", and bulk bytes appear
    // as hex.
    Assert.Contains( "0x7FE00010 = 0x010203", text.ToString() );
    Assert.Contains( "0x00100010 = ", text.ToString() );
    // Output without representations reads back only because the dictionary supplies each
    // attribute's type.
    IDataObject read = DataObjectTextStream.ReadDataObjectFromTextString( text.ToString(), Dict.DICOMDictionary, false );
    Assert.Equal( "Doe^John", DOT.GetStringValue( read, 0x00100010 ) );
    Assert.Equal( "1.2.3.1", DOT.GetStringValue( DOT.GetDataObjectArrayValue( read, 0x00081140 )[1], 0x00081155 ) );
    Assert.Equal( "3{1, 2, 3}", DOT.GetStringRepresentationOfValue( DOT.GetBulkDataValue( read, 0x7FE00010 ), true ) );
    // A null argument still yields a streamer.
    Assert.NotNull( DataObjectTextStream.GetTextOutputStreamer( null ) );
  }

  [Fact]
  public void MalformedTextFails()
  {
    // The inputs are: empty text, a wrong header word, an attribute with no "= value", an
    // unparsable number, a bare tag 0x00090001, an unclosed quote, and a missing End.
    foreach ( string text in new[] { "", "Object \"x\"\nEnd", "DataObject \"x\"\n0x00280010 US\nEnd", "DataObject \"x\"\n0x00280010 = x\nEnd",
      "DataObject \"x\"\n0x00090001 = 1\nEnd", "DataObject \"x\"\n0x00100010 = \"open\nEnd", "DataObject \"x\"\n0x00100010 = \"a\"" } )
    {
      Assert.Throws<FailException>( () => DataObjectTextStream.ReadDataObjectFromTextString( text, Dict.DICOMDictionary, false ) );
    }
    // A lone End with no DataObject header fails for hierarchical reads too.
    Assert.Throws<FailException>( () => DataObjectTextStream.ReadHierarchicalDataObjectFromTextString( "End", null ) );
  }
}
