/*
 * Converts data objects to and from a word-based form, which the text and the XML subclasses each
 * lay out in their own syntax. The Stream overloads wrap the stream in a UTF-8 reader or writer
 * that leaves it open, then pass to the TextReader and TextWriter methods that the subclasses
 * implement. On writing, a subclass asks Describe for each tag's AttributeRecord, and FormatValues
 * turns the values into words. On reading, a subclass parses the tag or finds it with TagOf, calls
 * GetRepresentations, and then calls SetValues, which parses the words back by representation. The
 * setting fields are state shared by both directions, so set them before a call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Zentevik.EvvaVex.Private.Base.DataAccess.Bulk;
using Zentevik.EvvaVex.Private.Base.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Base.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;
using Dict = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary.Dictionary;

namespace Zentevik.EvvaVex.Private.Base.DataAccess.Streamer
{
  /// <summary>
  /// What a streamer writes of one attribute: its tag, name, representations, and either its values as words,
  /// its nested data objects, or neither (no value).
  /// </summary>
  internal sealed class AttributeRecord
  {
    internal uint Tag;
    internal string Name;
    /// <summary>
    /// The stored PMS representation, or, when that is not set or is a list, the one Representation
    /// derives from the actual value.
    /// </summary>
    internal int PmsVR;
    internal int DicomVR;
    /// <summary>
    /// Describe sets Words for values that are not data objects and Nested for data object values,
    /// never both. It leaves both null for no value and for bulk data it does not write.
    /// </summary>
    internal string[] Words;
    internal IDataObject[] Nested;
  }

  /// <summary>
  /// The settings, the stream plumbing and the value formatting and parsing that the text and the XML streamer share.
  /// Values are words: numbers in the invariant culture, strings as they are, bulk bytes as one "0x" hexadecimal word
  /// or as one decimal word a byte.
  /// </summary>
  public abstract class DataObjectStreamer : IDataObjectInputStream, IDataObjectInputTextReader, IDataObjectInputStreamCtl,
    IStreamSettings, IDataObjectOutputStream, IDataObjectOutputTextWriter, IDataObjectOutputStreamCtl,
    IDataObjectOutputStreamSettings, IPkgDataObjectOutputStreamCtl
  {
    /// <summary>
    /// Used for name, tag and representation lookups, and handed to each data object read through
    /// Init.
    /// </summary>
    protected IDataDictionary dictionary;
    /// <summary>
    /// Chooses one hexadecimal word over one decimal word per byte for bulk values when writing;
    /// reading accepts either form whatever this is set to.
    /// </summary>
    protected bool isUsingHexForBulk;
    /// <summary>
    /// Names come only from the dictionary, so an attribute it does not define is written by tag
    /// even when this is set.
    /// </summary>
    protected bool isWritingAttributeNames;
    protected bool isWritingRepresentation = true;
    protected bool isWritingTagNumber = true;
    /// <summary>
    /// Read in both directions: when false, bulk data is written as no value, and bulk words that
    /// are read are dropped and stored as no value.
    /// </summary>
    private bool isStreamingBulkData = true;
    /// <summary>
    /// Only writing looks at this: bulk data is written as no value unless both this and
    /// isStreamingBulkData are true.
    /// </summary>
    private bool writeBulkValues = true;

    #region Settings

    public IDataDictionary Dictionary { set { dictionary = value; } }
    public bool IsUsingHexForBulk { set { isUsingHexForBulk = value; } }
    public bool IsWritingAttributeNames { set { isWritingAttributeNames = value; } }
    public bool IsWritingRepresentation { set { isWritingRepresentation = value; } }
    public bool IsWritingTagNumber { set { isWritingTagNumber = value; } }
    public bool IsStreamingIBulkData { set { isStreamingBulkData = value; } }

    public void WriteBulkValues( bool writeBulkValues )
    {
      this.writeBulkValues = writeBulkValues;
    }

    #endregion

    #region Reading and writing

    /// <summary>
    /// Each Read overload gives Read the root to fill and the factory for nested objects; a plain
    /// read makes plain nested objects, and a hierarchical read makes hierarchical ones.
    /// </summary>
    public IDataObject ReadDataObject( System.IO.Stream stream ) { return ReadDataObject( Reader( stream ) ); }
    public IHierarchicalDataObject ReadHierarchicalDataObject( System.IO.Stream stream ) { return ReadHierarchicalDataObject( Reader( stream ) ); }
    /// <summary>
    /// The root is persistent so that it can take the ROID it reads. Its nested objects are plain
    /// ones unless they carry a ROID of their own (see Init).
    /// </summary>
    public IPersistentDataObject ReadPersistentDataObject( System.IO.Stream stream ) { return (IPersistentDataObject)Read( Reader( stream ), new PersistentDataObject(), () => new DataObject.DataObject() ); }
    public IDataObject ReadDataObject( TextReader reader ) { return Read( reader, new DataObject.DataObject(), () => new DataObject.DataObject() ); }
    public IHierarchicalDataObject ReadHierarchicalDataObject( TextReader reader ) { return (IHierarchicalDataObject)Read( reader, new HierarchicalDataObject(), () => new HierarchicalDataObject() ); }

    public void WriteDataObject( System.IO.Stream stream, IDataObject dataObject )
    {
      // UTF-8 without a byte order mark; the last argument leaves the stream open, so disposing
      // the writer flushes it and the caller keeps the stream.
      using ( StreamWriter writer = new StreamWriter( stream, new UTF8Encoding( false ), 4096, true ) )
      {
        WriteDataObject( writer, dataObject );
      }
    }

    /// <summary>
    /// The persistent and hierarchical writes need no path of their own, since WriteDataObject
    /// checks for IPersistentDataObject itself to write the ROID.
    /// </summary>
    public void WritePersistentDataObject( System.IO.Stream stream, IPersistentDataObject dataObject ) { WriteDataObject( stream, dataObject ); }
    public void WriteHierarchicalDataObject( TextWriter writer, IHierarchicalDataObject dataObject ) { WriteDataObject( writer, dataObject ); }
    public void WritePersistentDataObject( TextWriter writer, IPersistentDataObject dataObject ) { WriteDataObject( writer, dataObject ); }

    /// <summary>
    /// Writes the data object; a persistent one with its ROID.
    /// </summary>
    public abstract void WriteDataObject( TextWriter writer, IDataObject dataObject );

    /// <summary>
    /// Reads one data object into root; nested data objects are made by createNested.
    /// </summary>
    protected abstract IDataObject Read( TextReader reader, DataObject.DataObject root, Func<DataObject.DataObject> createNested );

    private static TextReader Reader( System.IO.Stream stream )
    {
      // Detects a byte order mark, falling back to UTF-8, and leaves the caller's stream open.
      return new StreamReader( stream, Encoding.UTF8, true, 4096, true );
    }

    #endregion

    #region Shared by the formats

    /// <summary>
    /// Initialises a data object read: its type, the dictionary and (persistent) its ROID. A nested data object
    /// (dataObject null) is made by createNested, or is persistent when it carries a ROID.
    /// </summary>
    protected DataObject.DataObject Init( DataObject.DataObject dataObject, Func<DataObject.DataObject> createNested, string type, string roid )
    {
      // Only the root arrives non-null. Nested objects arrive as null and are made here, so a
      // nested object with a ROID is persistent whatever createNested would make.
      if ( dataObject == null )
      {
        dataObject = ( roid != null ) ? new PersistentDataObject() : createNested();
      }
      dataObject.Init( type, dictionary );
      // A persistent root read without a ROID gets a null ROID.
      if ( dataObject is PersistentDataObject )
      {
        ( (PersistentDataObject)dataObject ).ROID = roid;
      }
      return dataObject;
    }

    /// <summary>
    /// What to write of an attribute, per the settings.
    /// </summary>
    internal AttributeRecord Describe( IDataObject dataObject, uint tag )
    {
      AttributeRecord record = new AttributeRecord();
      record.Tag = tag;
      // A name is given only when names are asked for and the dictionary defines the tag; the
      // subclasses fall back to the tag number when Name is null.
      IDataAttributeDefinition definition = isWritingAttributeNames ? Dict.GetAttributeDefinition( tag, dictionary ) : null;
      record.Name = ( definition == null ) ? null : definition.Name;
      DataObjectToolkit.GetStoredVRInformation( dataObject, tag, out record.PmsVR, out record.DicomVR );
      IDataAttributeValue value = dataObject.GetAttributeValue( tag );
      // When the stored PMS representation is not set or is a list of choices, the one that fits
      // the actual value is written instead, so the output names a single representation the
      // reader can parse with.
      if ( ( value != null ) && ( ( record.PmsVR == ValueRepresentation.NOT_SET ) || VRStringUtil.IsPmsVrList( record.PmsVR ) ) )
      {
        record.PmsVR = (int)Representation.GetPMSRepresentation( value );
      }
      // Bulk data is left as no value unless both bulk switches are on; the record returned here
      // has neither Words nor Nested.
      if ( ( value == null ) || ( ( value is IBulkData ) && ( !writeBulkValues || !isStreamingBulkData ) ) )
      {
        return record;
      }
      if ( value is IDataObjectArray )
      {
        IDataObjectArray array = (IDataObjectArray)value;
        // One entry for each of the array's Capacity slots, taken by index.
        record.Nested = new IDataObject[array.Capacity];
        for ( int i = 0; i < record.Nested.Length; i++ )
        {
          record.Nested[i] = array[i];
        }
      }
      else if ( value is IDataObject )
      {
        // A single data object is written as a nested list of one, so the text form shows "= 1".
        record.Nested = new IDataObject[] { (IDataObject)value };
      }
      else
      {
        record.Words = FormatValues( AttributeValues.ValuesOf( value ) );
      }
      return record;
    }//method Describe

    /// <summary>
    /// Gives the tag of an attribute named in the input.
    /// </summary>
    protected uint TagOf( string name )
    {
      // The stream's dictionary is tried first, then the complete multi-dictionary, so names
      // defined only elsewhere still resolve.
      IDataAttributeDefinition definition = Dict.GetAttributeDefinition( name, dictionary, false ) ?? Dict.GetAttributeDefinition( name, Dict.CompleteMultiDictionary, false );
      // A null definition, or any other kind of definition, has no tag to give, so it fails as an
      // unknown name does.
      if ( !( definition is DataAttributeDefinition ) )
      {
        throw new FailException( "Unknown attribute name " + name );
      }
      return ( (DataAttributeDefinition)definition ).Tag;
    }

    /// <summary>
    /// Gives the representations of an attribute: those the input gives (pmsName and dicomName), else the dictionary's.
    /// </summary>
    protected void GetRepresentations( uint tag, string pmsName, string dicomName, out int pmsVR, out int dicomVR )
    {
      if ( pmsName != null )
      {
        // Representations given in the input win over the dictionary. A missing DICOM name is read
        // as "-", the word DicomName writes for a representation that is not set.
        pmsVR = DataDictionaryFactory.ParsePmsVR( pmsName );
        dicomVR = DataDictionaryFactory.ParseDicomVR( dicomName ?? "-" );
        return;
      }
      IDataAttributeDefinition definition = Dict.SearchAttributeDefinition( tag, dictionary );
      if ( definition == null )
      {
        throw new FailException( "No representation for tag " + Tag.ToString( tag ) );
      }
      // Where the dictionary lists several representations, the default of that list is used.
      pmsVR = VRStringUtil.IsPmsVrList( definition.Representation ) ? VRStringUtil.GetDefaultPmsVrFromVrList( definition.Representation ) : definition.Representation;
      dicomVR = VRStringUtil.IsDicomVrList( definition.DICOMRepresentation ) ? VRStringUtil.GetDefaultDicomVrFromVrList( definition.DICOMRepresentation ) : definition.DICOMRepresentation;
    }

    /// <summary>
    /// Gives the "0xGGGGEEEE" form of a tag.
    /// </summary>
    protected static string TagWord( uint tag )
    {
      // Eight uppercase hexadecimal digits with leading zeros: tag 0x7FE00010 gives "0x7FE00010",
      // and tag 16 gives "0x00000010".
      return "0x" + tag.ToString( "X8", CultureInfo.InvariantCulture );
    }

    /// <summary>
    /// Names a PMS representation ("-": not set).
    /// </summary>
    protected static string PmsName( int pmsVR )
    {
      return ( pmsVR == ValueRepresentation.NOT_SET ) ? "-" : VRStringUtil.PmsVrString( pmsVR, true );
    }

    /// <summary>
    /// Names a DICOM representation ("-": not set).
    /// </summary>
    protected static string DicomName( int dicomVR )
    {
      return ( dicomVR == ValueRepresentation.NOT_SET ) ? "-" : VRStringUtil.DicomVrString( dicomVR, true, false );
    }

    /// <summary>
    /// Stores an attribute read: no value (words null), or the values the words give.
    /// </summary>
    protected void SetValues( DataObject.DataObject dataObject, uint tag, int pmsVR, int dicomVR, IList<string> words )
    {
      // Words read for bulk data are dropped when bulk streaming is off, so the attribute keeps
      // its representations but has no value.
      if ( ( words == null ) || ( ( pmsVR == (int)PmsRepresentation.BulkData ) && !isStreamingBulkData ) )
      {
        dataObject.SetAttributeNoValue( tag, pmsVR, dicomVR );
      }
      else
      {
        // The words are parsed into an array by representation, then wrapped as one attribute
        // value.
        dataObject.SetAttributeValue( tag, pmsVR, dicomVR, AttributeValues.Create( pmsVR, ParseValues( pmsVR, words ) ) );
      }
    }

    /// <summary>
    /// True for the PMS representations whose words are strings.
    /// </summary>
    protected static bool IsText( int pmsVR )
    {
      // DataROID values are handled as strings too, so the text form quotes them.
      PmsRepresentation representation = (PmsRepresentation)pmsVR;
      return ( representation == PmsRepresentation.String ) || ( representation == PmsRepresentation.StringArray ) ||
        ( representation == PmsRepresentation.DataROID ) || ( representation == PmsRepresentation.DataROIDArray );
    }

    /// <summary>
    /// True for the PMS representations whose values are data objects.
    /// </summary>
    protected static bool IsDataObject( int pmsVR )
    {
      // The readers use this to treat such an attribute's content as nested objects rather than as
      // value words.
      return ( pmsVR == (int)PmsRepresentation.DataObject ) || ( pmsVR == (int)PmsRepresentation.DataObjectArray );
    }

    private string[] FormatValues( Array values )
    {
      // Bulk data arrives as an array holding one IBulkData, and only its first element is
      // written.
      if ( values is IBulkData[] )
      {
        IBulkData bulk = ( (IBulkData[])values )[0];
        // The whole content is copied out in one call from offset 0 through IBulkDataRandomAccess.
        byte[] bytes = new byte[bulk.Size];
        ( (IBulkDataRandomAccess)bulk ).GetBulkSegment( 0, bytes.LongLength, ref bytes, 0 );
        if ( isUsingHexForBulk )
        {
          // Example: the bytes 0x0A and 0xFF give the one word "0x0aff".
          return new string[] { "0x" + Convert.ToHexString( bytes ).ToLowerInvariant() };
        }
        // Otherwise the bytes replace the values and fall through to the loop, giving one decimal
        // word per byte: 0x0A and 0xFF give "10" and "255".
        values = bytes;
      }
      string[] words = new string[values.Length];
      for ( int i = 0; i < words.Length; i++ )
      {
        object value = values.GetValue( i );
        // Numbers are formatted in the invariant culture, so the decimal point is always '.'.
        // Float and double use "R" so the word parses back to the same value. Anything that is not
        // IFormattable, such as a string or a null, is taken as a string.
        words[i] = ( value is IFormattable ) ? ( (IFormattable)value ).ToString( ( value is float || value is double ) ? "R" : null, CultureInfo.InvariantCulture ) : (string)value;
      }
      return words;
    }//method FormatValues

    private static Array ParseValues( int pmsVR, IList<string> words )
    {
      // A scalar representation and its array counterpart both yield an array here.
      switch ( (PmsRepresentation)pmsVR )
      {
        case PmsRepresentation.ByteArray:
        case PmsRepresentation.ByteArrayForBinary: return Parse( words, Byte.Parse );
        case PmsRepresentation.Int16:
        case PmsRepresentation.Int16Array: return Parse( words, Int16.Parse );
        case PmsRepresentation.UInt16:
        case PmsRepresentation.UInt16Array: return Parse( words, UInt16.Parse );
        case PmsRepresentation.Int32:
        case PmsRepresentation.Int32Array: return Parse( words, Int32.Parse );
        case PmsRepresentation.UInt32:
        case PmsRepresentation.UInt32Array: return Parse( words, UInt32.Parse );
        case PmsRepresentation.Int64:
        case PmsRepresentation.Int64Array: return Parse( words, Int64.Parse );
        case PmsRepresentation.Single:
        case PmsRepresentation.SingleArray: return Parse( words, Single.Parse );
        case PmsRepresentation.Double:
        case PmsRepresentation.DoubleArray: return Parse( words, Double.Parse );
        case PmsRepresentation.BulkData:
          // A single word starting with "0x" is hexadecimal; otherwise each word is one decimal
          // byte. The word "0x" alone gives empty bulk data, which is what FormatValues writes for
          // zero bytes.
          bool hex = ( words.Count == 1 ) && words[0].StartsWith( "0x", StringComparison.Ordinal );
          return new IBulkData[] { new BulkData( hex ? Convert.FromHexString( words[0].Substring( 2 ) ) : Parse( words, Byte.Parse ) ) };
        default:
          if ( IsText( pmsVR ) )
          {
            // Strings are copied as they are, null entries included.
            return new List<string>( words ).ToArray();
          }
          // Representations with no word form fail here, data objects among them; the readers hand
          // nested data object lists to SetDataObject instead.
          throw new FailException( "Cannot read values of PMS representation " + PmsName( pmsVR ) );
      }
    }//method ParseValues

    private static T[] Parse<T>( IList<string> words, Func<string, NumberStyles, IFormatProvider, T> parse )
    {
      T[] values = new T[words.Count];
      for ( int i = 0; i < values.Length; i++ )
      {
        // NumberStyles.Float with the invariant culture allows a sign, a '.' decimal point, an
        // exponent and surrounding white space, but no group separators or hexadecimal.
        values[i] = parse( words[i], NumberStyles.Float, CultureInfo.InvariantCulture );
      }
      return values;
    }

    #endregion
  }//class DataObjectStreamer
}//namespace
