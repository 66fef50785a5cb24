/*
 * Exercises DataObjectToolkit (DOT) on data objects. It covers creation by broker, context and
 * type, typed setters and getters, defaults for absent attributes and no-value attributes, and tag
 * searches through parents and nested items. It also covers deep copies through read access or a
 * factory with include and exclude tag sets, bulk data copied into a cluster, single-attribute
 * copies and moves, string rendering, and stored-representation lookup. Most facts start from
 * CreateImage, and AssertCopied checks copies of that image. The small nested classes are doubles
 * the toolkit calls back: a factory, a tag set, a cluster that tallies its growth and a mapped
 * byte array.
 */
using System;
using System.Collections;
using System.Globalization;
using Xunit;
using Zentevik.EvvaVex.Private.Base.DataAccess.Bulk;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Utilities.Base;
using Dict = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary.Dictionary;
using DOT = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit;

public class DataObjectTests
{
  /// <summary>
  /// DICOM tags used by the facts. Other serves as a move destination and as a tag with no stored
  /// representation.
  /// </summary>
  private const uint PatientName = 0x00100010, PatientID = 0x00100020, Rows = 0x00280010, InstanceNumber = 0x00200013;
  private const uint RefImages = 0x00081140, RefInstance = 0x00081155, PixelData = 0x7FE00010, Other = 0x00090001;

  /// <summary>
  /// The factory creates context-free objects whose type gets an "F:" prefix. Copies made through
  /// it can therefore be recognized by a Type such as "F:Image".
  /// </summary>
  private sealed class Factory : IDataObjectFactory
  {
    public IDataObject CreateDataObject( string type )
    {
      // The cast selects the string-context overload with a null context. Init then sets the type.
      IDataObject dataObject = DOT.CreateDataObject( (string)null );
      dataObject.Init( "F:" + type );
      return dataObject;
    }
  }

  /// <summary>
  /// A minimal ISet with only Contains, answered by a linear search. The copy calls take it as an
  /// include set or an exclude set.
  /// </summary>
  private sealed class TagSet : ISet<uint>
  {
    private readonly uint[] tags;
    public TagSet( params uint[] tags ) { this.tags = tags; }
    public bool Contains( uint tag ) { return Array.IndexOf( tags, tag ) >= 0; }
  }

  /// <summary>
  /// Extended sums every Extend request, so the bulk-copy fact can check how far the toolkit grew
  /// the cluster.
  /// </summary>
  private sealed class Cluster : IBulkDataCluster
  {
    public long Extended;
    public void Extend( long size ) { Extended += size; }
    public IBulkData CreateBulkData( long size ) { return new BulkData( size ); }
  }

  /// <summary>A caller's file-mapped byte array.</summary>
  private sealed class MappedBytes : IByteArray, IFileMappedArray
  {
    /// <summary>
    /// Three fixed bytes, which the SetAttribute fact expects back as a plain array.
    /// </summary>
    private readonly byte[] bytes = { 7, 8, 9 };
    public int NrOfElements { get { return bytes.Length; } }
    public int Capacity { get { return bytes.Length; } }
    public byte this[int index] { get { return bytes[index]; } }
    /// <summary>
    /// The last index is inclusive, hence last + 1 as the range end. Example: first 0 and last 2
    /// give bytes[0..3], all three bytes.
    /// </summary>
    public byte[] GetElementsRange( int first, int last ) { return bytes[first..( last + 1 )]; }
  }

  /// <summary>A DICOM data object: patient name, rows, a referenced image sequence of two items and pixel data.</summary>
  internal static IDataObject CreateImage()
  {
    // An Image in the DICOM dictionary with the DEFAULT context. The Rows value of 512 set below
    // is checked again by AssertCopied.
    IDataObject image = DOT.CreateDataObject( "Image", Dict.DICOMDictionary, "DEFAULT" );
    DOT.SetStringValue( image, PatientName, "Doe^John" );
    DOT.SetUInt16Value( image, Rows, 512 );
    IDataObject[] items = new IDataObject[2];
    for ( int i = 0; i < items.Length; i++ )
    {
      items[i] = DOT.CreateDataObject( "ReferencedImageItem", Dict.DICOMDictionary, (string)null );
      DOT.SetStringValue( items[i], RefInstance, "1.2.3." + i );
    }
    DOT.SetDataObjectArrayValue( image, RefImages, items );
    // Three bytes of pixel data with DICOM representation 12. The bulk-copy fact checks that the
    // 12 survives.
    DOT.SetBulkDataValue( image, PixelData, new BulkData( new byte[] { 1, 2, 3 } ), 12 );
    return image;
  }

  [Fact]
  public void DataObjectsAreCreatedByBrokerContextAndType()
  {
    // A broker and a null string context both produce an object of the class DataObject.
    Assert.Equal( "DataObject", DOT.CreateDataObject( BrokerUtilities.GetBroker( "DEFAULT" ) ).GetType().Name );
    Assert.Equal( "DataObject", DOT.CreateDataObject( (string)null ).GetType().Name );
    Assert.NotNull( DOT.CreateHierarchicalDataObject( "DEFAULT" ) );
    Assert.NotNull( DOT.CreatePersistentDataObject( (string)null ) );
    IDataObject image = DOT.CreateDataObject( "Image", Dict.DICOMDictionary, (string)null );
    // Created from a type, dictionary and null context, the Image implements
    // IPersistentDataObject.
    Assert.True( image is IPersistentDataObject );
    Assert.Equal( "Image", image.Type );
    Assert.Same( Dict.DICOMDictionary, Dict.GetDictionary( image ) );
    IDataObject item = DOT.CreateDataObject( "ReferencedImageItem", Dict.DICOMDictionary, BrokerUtilities.GetBroker( "DEFAULT" ) );
    // The item created with a broker context is not persistent.
    Assert.False( item is IPersistentDataObject );
    Assert.True( item.IsKindOfType( "ReferencedImageItem" ) );
    // IsKindOfType matches the object's own type but not an unrelated one.
    Assert.False( item.IsKindOfType( "Image" ) );
  }

  [Fact]
  public void EveryRepresentationIsSetAndGot()
  {
    IDataObject o = DOT.CreateDataObject( (string)null );
    // Tags 1 to 22 each get a different representation. Where an extra argument is given, such as
    // 18 on tag 3, it is stored as the attribute's DICOM representation.
    DOT.SetByteArrayValue( o, 1, new byte[] { 7 } );
    DOT.SetInt16Value( o, 2, -2 );
    DOT.SetInt16ArrayValue( o, 3, new short[] { -3, 3 }, 18 );
    DOT.SetUInt16Value( o, 4, 4, 24 );
    DOT.SetUInt16ArrayValue( o, 5, new ushort[] { 5 } );
    DOT.SetInt32Value( o, 6, -6 );
    DOT.SetInt32ArrayValue( o, 7, new[] { 7 } );
    DOT.SetUInt32Value( o, 8, 8u );
    DOT.SetUInt32ArrayValue( o, 9, new[] { 9u } );
    DOT.SetInt64Value( o, 10, 10L );
    DOT.SetInt64ArrayValue( o, 11, new[] { 11L } );
    DOT.SetSingleValue( o, 12, 1.5f );
    DOT.SetSingleArrayValue( o, 13, new[] { 13f } );
    DOT.SetDoubleValue( o, 14, 2.5 );
    DOT.SetDoubleArrayValue( o, 15, new[] { 15.0 } );
    DOT.SetStringValue( o, 16, "s" );
    DOT.SetStringArrayValue( o, 17, new[] { "a", "b" } );
    DOT.SetDataROIDValue( o, 18, "roid" );
    DOT.SetDataROIDArrayValue( o, 19, new[] { "r1" } );
    IDataObject nested = DOT.CreateDataObject( (string)null );
    DOT.SetDataObjectValue( o, 20, nested );
    DOT.SetDataObjectArrayValue( o, 21, new[] { nested } );
    IBulkData bulk = new BulkData( 4 );
    // Bulk data is set through the write-access interface. The getter below returns the same
    // instance, not a copy.
    DOT.SetBulkData( (IDataObjectWriteAccess)o, 22, bulk );

    Assert.Equal( new byte[] { 7 }, DOT.GetByteArrayValue( o, 1 ) );
    Assert.Equal( -2, DOT.GetInt16Value( o, 2 ) );
    Assert.Equal( new short[] { -3, 3 }, DOT.GetInt16ArrayValue( o, 3 ) );
    Assert.Equal( 4, DOT.GetUInt16Value( o, 4 ) );
    Assert.Equal( new ushort[] { 5 }, DOT.GetUInt16ArrayValue( o, 5 ) );
    Assert.Equal( -6, DOT.GetInt32Value( o, 6 ) );
    Assert.Equal( new[] { 7 }, DOT.GetInt32ArrayValue( o, 7 ) );
    Assert.Equal( 8u, DOT.GetUInt32Value( o, 8 ) );
    Assert.Equal( new[] { 9u }, DOT.GetUInt32ArrayValue( o, 9 ) );
    Assert.Equal( 10L, DOT.GetInt64Value( o, 10 ) );
    Assert.Equal( new[] { 11L }, DOT.GetInt64ArrayValue( o, 11 ) );
    Assert.Equal( 1.5f, DOT.GetSingleValue( o, 12 ) );
    Assert.Equal( new[] { 13f }, DOT.GetSingleArrayValue( o, 13 ) );
    Assert.Equal( 2.5, DOT.GetDoubleValue( o, 14 ) );
    Assert.Equal( new[] { 15.0 }, DOT.GetDoubleArrayValue( o, 15 ) );
    Assert.Equal( "s", DOT.GetStringValue( o, 16 ) );
    Assert.Equal( new[] { "a", "b" }, DOT.GetStringArrayValue( o, 17 ) );
    Assert.Equal( "roid", DOT.GetDataROIDValue( o, 18 ) );
    Assert.Equal( new[] { "r1" }, DOT.GetDataROIDArrayValue( o, 19 ) );
    Assert.Same( nested, DOT.GetDataObjectValue( o, 20 ) );
    Assert.Same( nested, DOT.GetDataObjectArrayValue( o, 21 )[0] );
    Assert.Same( bulk, DOT.GetBulkDataValue( o, 22 ) );
    // Each of the 22 tags is listed exactly once.
    Assert.Equal( new uint[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22 }, o.AttributeTags );
    // The DICOM representation passed to SetInt16ArrayValue is kept on the attribute.
    Assert.Equal( 18, o.GetAttribute( 3 ).DICOMRepresentation );
    for ( uint tag = 1; tag <= 22; tag++ )
    {
      IDataAttributeValue value = DOT.GetAttributeValue( o, tag );
      // For every tag, the PMS representation recorded on the attribute equals the one derived
      // from the stored value.
      Assert.Equal( o.GetAttribute( tag ).PMSRepresentation, (int)Representation.GetPMSRepresentation( value ) );
    }
  }

  [Fact]
  public void AbsentAttributesGiveTheDefaultAndNoValueAttributesAreStillPresent()
  {
    IDataObject o = DOT.CreateDataObject( (string)null );
    bool present;
    // An absent attribute yields the caller's default.
    Assert.Equal( 9, DOT.GetInt32Value( o, 1, 9 ) );
    Assert.Equal( "def", DOT.GetStringValue( o, 1, "def" ) );
    // Setting null or no value still creates an attribute, so the object now has tags 1 to 4.
    DOT.SetStringValue( o, 1, null );
    DOT.SetInt32ArrayValue( o, 2, null );
    DOT.SetAttributeNoValue( (IDataObjectAttributeModify)o, (int)PmsRepresentation.Int32, -1, 3 );
    DOT.SetBulkDataValue( o, 4, null, 12 );
    // A present attribute with a null value returns null, not the default; the default applies
    // only to absent tags.
    Assert.Null( DOT.GetStringValue( o, 1, "def" ) );
    Assert.Null( DOT.GetInt32ArrayValue( o, 2, new[] { 1 } ) );
    // A no-value Int32 attribute reads as 0, not as the default 9.
    Assert.Equal( 0, DOT.GetInt32Value( o, 3, 9 ) );
    // The out flag separates present-but-null from absent: tag 4 is present, tag 5 is not.
    Assert.Null( DOT.GetBulkDataValue( o, 4, out present ) );
    Assert.True( present );
    Assert.Null( DOT.GetAttributeValue( o, 3, out present ) );
    Assert.True( present );
    DOT.GetAttributeValue( o, 5, out present );
    Assert.False( present );
    // A null object gives null and reports the tag as absent rather than throwing.
    Assert.Null( DOT.GetAttributeValue( null, 3, out present ) );
    Assert.False( present );
    Assert.Equal( 4, o.NumberOfAttributes );
    // A null bulk value still records the BulkData representation.
    Assert.Equal( (int)PmsRepresentation.BulkData, o.GetAttribute( 4 ).PMSRepresentation );
  }

  [Fact]
  public void GetIntegerValueReadsEveryIntegerRepresentation()
  {
    IDataObject image = CreateImage();
    DOT.SetInt32Value( image, InstanceNumber, -7 );
    DOT.SetUInt32Value( image, 1, 8u );
    DOT.SetInt16Value( image, 2, -9 );
    DOT.SetStringValue( image, 3, "10" );
    // GetIntegerValue reads UInt16, Int32, UInt32 and Int16 values as int.
    Assert.Equal( 512, DOT.GetIntegerValue( image, Rows ) );
    Assert.Equal( -7, DOT.GetIntegerValue( image, InstanceNumber ) );
    Assert.Equal( 8, DOT.GetIntegerValue( image, 1 ) );
    Assert.Equal( -9, DOT.GetIntegerValue( image, 2 ) );
    // A string does not count: "10" reads as 0, as do an absent tag and a null object.
    Assert.Equal( 0, DOT.GetIntegerValue( image, 3 ) );
    Assert.Equal( 0, DOT.GetIntegerValue( image, 4 ) );
    Assert.Equal( 0, DOT.GetIntegerValue( null, 4 ) );
  }

  [Fact]
  public void TagsAreFoundInTheObjectItsParentsAndNestedObjects()
  {
    IHierarchicalDataObject parent = DOT.CreateHierarchicalDataObject( (string)null );
    IHierarchicalDataObject child = DOT.CreateHierarchicalDataObject( (string)null );
    DOT.SetStringValue( parent, PatientName, "Doe" );
    DOT.SetDataObjectValue( parent, 5, child );
    // Storing a hierarchical child as an attribute value makes the holder its parent.
    Assert.Same( parent, child.Parent );
    // With true the search climbs to the parent and returns the object that holds the tag. With
    // false only the child is searched.
    Assert.Same( parent, DOT.FindTag( child, PatientName, true ) );
    Assert.Null( DOT.FindTag( child, PatientName, false ) );
    Assert.Same( parent, DOT.FindTag( parent, PatientName ) );
    // FindTagInHierarchy gives null when no object in the chain has the tag.
    Assert.Null( DOT.FindTagInHierarchy( child, Rows ) );

    IDataObject image = CreateImage();
    ArrayList found = new ArrayList();
    DOT.FindTagInNestedDataObjects( image, RefInstance, found, false );
    Assert.Equal( 2, found.Count );
    Assert.Equal( "1.2.3.1", DOT.GetStringValue( (IDataObject)found[1], RefInstance ) );
    found.Clear();
    DOT.FindTagInNestedDataObjects( image, RefInstance, found, true );
    // With true only one object is collected.
    Assert.Single( found );
  }

  /// <summary>
  /// A copy must be a different object with the same values. Its second sequence item must be a
  /// distinct object too, so the copy is deep.
  /// </summary>
  private static void AssertCopied( IDataObject image, IDataObject copy )
  {
    Assert.NotSame( image, copy );
    Assert.Equal( "Doe^John", DOT.GetStringValue( copy, PatientName ) );
    Assert.Equal( 512, DOT.GetUInt16Value( copy, Rows ) );
    IDataObject[] items = DOT.GetDataObjectArrayValue( copy, RefImages );
    Assert.Equal( 2, items.Length );
    Assert.NotSame( DOT.GetDataObjectArrayValue( image, RefImages )[1], items[1] );
    Assert.Equal( "1.2.3.1", DOT.GetStringValue( items[1], RefInstance ) );
  }

  [Fact]
  public void CopiesAreDeepAndKeepTheROID()
  {
    IDataObject image = CreateImage();
    ( (Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject.IPersistentDataObjectInit)image ).ROID = "roid-1";
    // With no factory and no context, nested items keep their type.
    IDataObject copy = DOT.CopyDataObject( image, null, null );
    AssertCopied( image, copy );
    Assert.Equal( "roid-1", ( (IPersistentDataObject)copy ).ROID );
    Assert.Equal( "ReferencedImageItem", DOT.GetDataObjectArrayValue( copy, RefImages )[0].Type );
    // The read-access copy into the DEFAULT context keeps the DICOM dictionary.
    copy = DOT.CopyDataObjectViaReadAccess( image, null, "DEFAULT" );
    AssertCopied( image, copy );
    Assert.Equal( "roid-1", ( (IPersistentDataObject)copy ).ROID );
    Assert.Same( Dict.DICOMDictionary, Dict.GetDictionary( copy ) );
    copy = DOT.CopyDataObjectViaFactory( image, null, new Factory() );
    AssertCopied( image, copy );
    Assert.Equal( "F:Image", copy.Type );
    // A null factory still gives a full copy.
    AssertCopied( image, DOT.CopyDataObjectViaFactory( image, null, null ) );
    Assert.Null( DOT.CopyDataObject( null, null, null ) );
  }

  [Fact]
  public void CopiesThroughAFactoryTakeOnlyIncludedAndNotExcludedTags()
  {
    IDataObject image = CreateImage();
    // The fourth argument is an exclude set, so Rows is dropped. The factory's prefix shows it
    // built the copy.
    IDataObject copy = DOT.CopyDataObject( image, new Factory(), null, new TagSet( Rows ) );
    Assert.Equal( "F:Image", copy.Type );
    Assert.False( copy.HasAttribute( Rows ) );
    AssertCopied( image, DOT.CopyDataObject( image, new Factory(), null, null ) );
    // The type is overridden and only the included tags are copied. The include set also applies
    // inside nested items, which end up with no attributes because RefInstance is not included.
    copy = DOT.CopyDataObject( image, "Other", new Factory(), new TagSet( PatientName, RefImages ), null );
    Assert.Equal( "F:Other", copy.Type );
    Assert.Equal( new[] { RefImages, PatientName }, copy.AttributeTags );
    Assert.Equal( 0, DOT.GetDataObjectArrayValue( copy, RefImages )[0].NumberOfAttributes );
    // This overload rejects a null factory with ArgumentNullException, unlike
    // CopyDataObjectViaFactory.
    Assert.Throws<ArgumentNullException>( () => DOT.CopyDataObject( image, null, null, null ) );
  }

  [Fact]
  public void BulkDataIsCopiedIntoTheCallersCluster()
  {
    IDataObject image = CreateImage();
    Cluster cluster = new Cluster();
    long available = 1;
    // Traced: available is 1 and the bulk needs 3 bytes, so the cluster grows by one 4 MiB step
    // (4194304). Available becomes 1 + 4194304 - 3 = 4194302.
    IDataObject copy = DOT.CopyDataObject( image, new Factory(), cluster, ref available, null, null );
    IBulkData copied = DOT.GetBulkDataValue( copy, PixelData );
    Assert.NotSame( DOT.GetBulkDataValue( image, PixelData ), copied );
    // The rendering puts the element count before the bytes.
    Assert.Equal( "3{1, 2, 3}", DOT.GetStringRepresentationOfValue( copied, true ) );
    Assert.Equal( 12, copy.GetAttribute( PixelData ).DICOMRepresentation );
    Assert.Equal( 4194304, cluster.Extended );
    Assert.Equal( 4194302, available );
    available = 10;
    // With 10 available and 3 needed, the cluster is not extended and 10 - 3 = 7 remains.
    copy = DOT.CreateDataObject( image, new Factory(), cluster, ref available, null, new TagSet( Rows ) );
    Assert.Equal( 4194304, cluster.Extended );
    Assert.Equal( 7, available );
    // a bulk larger than the 4 MiB step extends the cluster by its whole size
    DOT.SetBulkDataValue( image, PixelData, new BulkData( 5 << 20 ), 12 );
    available = 0;
    // Traced: 5 << 20 is 5242880, more than the step, so the cluster grows by exactly that.
    // Available ends at 0 + 5242880 - 5242880 = 0.
    DOT.CopyDataObject( image, new Factory(), cluster, ref available, null, null );
    Assert.Equal( 4194304 + ( 5 << 20 ), cluster.Extended );
    Assert.Equal( 0, available );
    // This is the copy made earlier, whose exclude set removed Rows.
    Assert.False( copy.HasAttribute( Rows ) );
    // A null bulk value is copied as a present attribute without a value.
    DOT.SetBulkDataValue( image, PixelData, null, -1 );
    copy = DOT.CreateDataObject( image, new Factory(), cluster, ref available, null, null );
    Assert.True( copy.HasAttribute( PixelData ) );
    Assert.Null( DOT.GetBulkDataValue( copy, PixelData ) );
  }

  [Fact]
  public void AttributesAreCopiedOneByOneAndRecursively()
  {
    IDataObject image = CreateImage();
    IDataObject target = DOT.CreateDataObject( (string)null );
    // CopyAttribute writes the source value under the given representations. The DICOM
    // representation passed, here 14, is stored on the target.
    DOT.CopyAttribute( image, PatientName, (int)PmsRepresentation.String, 14, target, null );
    DOT.CopyAttribute( image, PixelData, (int)PmsRepresentation.BulkData, 12, target, null );
    DOT.CopyAttribute( image, RefImages, (int)PmsRepresentation.DataObjectArray, 17, target, null );
    Assert.Equal( "Doe^John", DOT.GetStringValue( target, PatientName ) );
    Assert.Equal( 14, target.GetAttribute( PatientName ).DICOMRepresentation );
    // A plain attribute copy shares the bulk instance, unlike the cluster copy above.
    Assert.Same( DOT.GetBulkDataValue( image, PixelData ), DOT.GetBulkDataValue( target, PixelData ) );
    Assert.Equal( 2, DOT.GetDataObjectArrayValue( target, RefImages ).Length );

    target = DOT.CreateDataObject( (string)null );
    // Copying every source tag through read access gives a deep copy that passes AssertCopied.
    DOT.CopyAttributesViaReadAccess( (IDataObjectReadAccess)image, (IDataObjectWriteAccess)target, null, image.AttributeTags, null, null );
    AssertCopied( image, target );

    target = DOT.CreateDataObject( (string)null );
    IDataObject item = DOT.CreateDataObject( (string)null );
    DOT.SetStringValue( item, 1, "kept" );
    DOT.SetDataObjectArrayValue( target, RefImages, new[] { item } );
    // The recursive copy merges into the target's existing sequence. Item 0 stays the same
    // instance, keeps its own "kept" value and gains the source's RefInstance, while item 1 is
    // added.
    DOT.CopyAllAttributeValuesViaReadAccessRecursively( image, target, null, null );
    IDataObject[] items = DOT.GetDataObjectArrayValue( target, RefImages );
    Assert.Same( item, items[0] );
    Assert.Equal( "kept", DOT.GetStringValue( items[0], 1 ) );
    Assert.Equal( "1.2.3.0", DOT.GetStringValue( items[0], RefInstance ) );
    Assert.Equal( "1.2.3.1", DOT.GetStringValue( items[1], RefInstance ) );

    target = DOT.CreateDataObject( (string)null );
    // A null data-object array still produces the attribute on the target.
    DOT.SetDataObjectArrayValue( image, 5, null );
    DOT.CopyDataObjectAttribute( image, 5, (int)PmsRepresentation.DataObjectArray, 17, target, null, null, null );
    Assert.True( target.HasAttribute( 5 ) );
    DOT.CopyDataObjectAttribute( image, RefImages, (int)PmsRepresentation.DataObjectArray, 17, target, null, null, null );
    Assert.Equal( "1.2.3.1", DOT.GetStringValue( DOT.GetDataObjectArrayValue( target, RefImages )[1], RefInstance ) );
  }

  [Fact]
  public void SetAttributeTakesEveryRepresentationAndRejectsUnknownOnes()
  {
    IDataObject source = CreateImage();
    DOT.SetByteArrayValue( source, 1, new byte[] { 1, 2 } );
    DOT.SetInt64ArrayValue( source, 2, new long[0] );
    DOT.SetDoubleValue( source, 3, 0.5 );
    DOT.SetDataROIDArrayValue( source, 4, new[] { "r" } );
    DOT.SetStringArrayValue( source, 5, new[] { "x", "y" } );
    IDataObject target = DOT.CreateDataObject( (string)null );
    // Each attribute is re-set from its value and its recorded representations. The DICOM
    // dictionary passed in lets nested items keep their type.
    foreach ( uint tag in source.AttributeTags )
    {
      IDataAttribute attribute = source.GetAttribute( tag );
      DOT.SetAttribute( target, tag, attribute.PMSRepresentation, attribute.DICOMRepresentation, attribute.Value, null, Dict.DICOMDictionary );
    }
    Assert.Equal( new byte[] { 1, 2 }, DOT.GetByteArrayValue( target, 1 ) );
    Assert.Empty( DOT.GetInt64ArrayValue( target, 2 ) );
    Assert.Equal( 0.5, DOT.GetDoubleValue( target, 3 ) );
    Assert.Equal( new[] { "r" }, DOT.GetDataROIDArrayValue( target, 4 ) );
    Assert.Equal( new[] { "x", "y" }, DOT.GetStringArrayValue( target, 5 ) );
    AssertCopied( source, target );
    Assert.Equal( "ReferencedImageItem", DOT.GetDataObjectArrayValue( target, RefImages )[0].Type );
    // An unknown PMS representation fails with a message that names the number.
    FailException fail = Assert.Throws<FailException>( () => DOT.SetAttribute( target, 6, 99, new BulkData( 1 ), null ) );
    Assert.Contains( "pmsVR 99", fail.Message );
    // A file-mapped byte array is read out into a plain byte array.
    DOT.SetAttribute( target, 6, (int)PmsRepresentation.ByteArray, new MappedBytes(), null );
    Assert.Equal( new byte[] { 7, 8, 9 }, DOT.GetByteArrayValue( target, 6 ) );
    // A null value is rejected with ArgumentNullException.
    Assert.Throws<ArgumentNullException>( () => DOT.SetAttribute( target, 6, 1, null, null ) );
  }

  [Fact]
  public void MoveDataAttributeMovesOrCopiesTheAttribute()
  {
    IDataObject image = CreateImage();
    IDataObject target = DOT.CreateDataObject( (string)null );
    // With false the value is copied under the new tag and the source keeps its own.
    DOT.MoveDataAttribute( Rows, image, Other, target, false );
    Assert.Equal( 512, DOT.GetUInt16Value( target, Other ) );
    Assert.True( image.HasAttribute( Rows ) );
    // With true the attribute is removed from the source.
    DOT.MoveDataAttribute( PatientName, image, PatientName, target, true );
    Assert.Equal( "Doe^John", DOT.GetStringValue( target, PatientName ) );
    Assert.False( image.HasAttribute( PatientName ) );
    // Moving an absent tag adds nothing to the target.
    DOT.MoveDataAttribute( PatientID, image, PatientID, target, true );
    Assert.False( target.HasAttribute( PatientID ) );
  }

  [Fact]
  public void ValuesAreRepresentedAsStringsInInvariantOrCurrentCulture()
  {
    IDataObject o = DOT.CreateDataObject( (string)null );
    DOT.SetDoubleValue( o, 1, 1.5 );
    DOT.SetSingleArrayValue( o, 2, new[] { 2.5f, 3f } );
    DOT.SetStringValue( o, PatientName, "Doe" );
    DOT.SetByteArrayValue( o, 4, new byte[] { 4, 5 } );
    DOT.SetInt16Value( o, 5, -5 );
    DOT.SetStringArrayValue( o, 6, new[] { "a", "b" } );
    // The culture is switched to German and restored in finally, so a failed check does not change
    // the culture of later tests.
    CultureInfo culture = CultureInfo.CurrentCulture;
    try
    {
      CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
      // False uses the current culture's decimal comma; true uses invariant formatting.
      Assert.Equal( "1,5", DOT.GetStringRepresentationOfValue( DOT.GetAttributeValue( o, 1 ), false ) );
      Assert.Equal( "1.5", DOT.GetStringRepresentationOfValue( DOT.GetAttributeValue( o, 1 ), true ) );
      // Array elements are joined with ", ".
      Assert.Equal( "2,5, 3", DOT.GetStringRepresentationOfValue( DOT.GetAttributeValue( o, 2 ), false ) );
    }
    finally
    {
      CultureInfo.CurrentCulture = culture;
    }
    Assert.Equal( "4, 5", DOT.GetStringRepresentationOfValue( DOT.GetAttributeValue( o, 4 ), true ) );
    // The value's own type decides the rendering: Wildcard and even a mismatched Int16 still give
    // the stored text.
    Assert.Equal( "-5", DOT.GetStringRepresentationOfValue( PmsRepresentation.Wildcard, DOT.GetAttributeValue( o, 5 ), true ) );
    Assert.Equal( "a, b", DOT.GetStringRepresentationOfValue( PmsRepresentation.Int16, DOT.GetAttributeValue( o, 6 ), true ) );
    // A data object renders as a space, its attribute count, then each attribute in tag order.
    // Each is named by its dictionary name or in the "tag (gggg,eeee)" form, with its value in
    // braces.
    Assert.Equal( " 6{tag (0x0000,0x0001){1.5}, tag (0x0000,0x0002){2.5, 3}, tag (0x0000,0x0004){4, 5}, tag (0x0000,0x0005){-5}, " +
      "tag (0x0000,0x0006){a, b}, PatientName{Doe}}", DOT.GetStringRepresentationOfValue( (IDataAttributeValue)o, true ) );
    Assert.Equal( "null", DOT.GetStringRepresentationOfValue( null, true ) );
  }

  [Fact]
  public void StoredRepresentationsComeFromTheAttributeElseTheDictionary()
  {
    IDataObject image = CreateImage();
    // Set without a DICOM representation: the PMS representation comes from the attribute (Int32)
    // and the DICOM one from the dictionary (LO).
    DOT.SetInt32Value( image, PatientID, 1 );
    int pmsVR, dicomVR;
    DOT.GetStoredVRInformation( image, PatientID, out pmsVR, out dicomVR );
    Assert.Equal( (int)PmsRepresentation.Int32, pmsVR );
    Assert.Equal( (int)DicomRepresentation.LO, dicomVR );
    Representation.GetStoredVRInformation( image, Rows, out pmsVR, out dicomVR );
    // Rows is stored with NotUsed, so the US value comes from the dictionary.
    Assert.Equal( (int)DicomRepresentation.NotUsed, image.GetAttribute( Rows ).DICOMRepresentation );
    Assert.Equal( (int)DicomRepresentation.US, dicomVR );
    // For an absent tag the dictionary supplies the PMS representation.
    Assert.Equal( PmsRepresentation.String, Representation.GetStoredPMSRepresentation( image, 0x00080060 ) );
    // With no attribute and no dictionary entry, or with a null object, the answer is NotUsed.
    Assert.Equal( PmsRepresentation.NotUsed, Representation.GetStoredPMSRepresentation( image, Other ) );
    Assert.Equal( PmsRepresentation.NotUsed, Representation.GetStoredPMSRepresentation( null, Other ) );
    Assert.Equal( PmsRepresentation.NotUsed, Representation.GetPMSRepresentation( null ) );
    // The out-parameter versions throw ArgumentException for a null object instead of returning
    // NotUsed.
    Assert.Throws<ArgumentException>( () => Representation.GetStoredVRInformation( null, Rows, out pmsVR, out dicomVR ) );
    Assert.Throws<ArgumentException>( () => DOT.GetStoredVRInformation( null, Rows, out pmsVR, out dicomVR ) );
  }
}
