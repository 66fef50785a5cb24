using System.Collections;
using System.IO;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess
{
  /// <summary>
  /// Creates data objects of a type; handed in by the caller.
  /// </summary>
  public interface IDataObjectFactory
  {
    IDataObject CreateDataObject( string type );
  }
}

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk
{
  /// <summary>
  /// A block of bytes held outside the data object.
  /// </summary>
  public interface IBulkData : IDataAttributeValue
  {
    long Size { get; }
  }

  /// <summary>
  /// Reads and writes segments of a bulk data.
  /// </summary>
  public interface IBulkDataRandomAccess
  {
    /// <summary>
    /// Copies at most size bytes from offset into buffer at bufferOffset; returns the number copied.
    /// </summary>
    long GetBulkSegment( long offset, long size, ref byte[] buffer, long bufferOffset );

    /// <summary>
    /// Copies size bytes of buffer from bufferOffset into the bulk data at offset; returns the number copied.
    /// </summary>
    long SetBulkSegment( long offset, long size, byte[] buffer, long bufferOffset );
  }

  /// <summary>
  /// Storage that bulk data is created in; handed in by the caller.
  /// </summary>
  public interface IBulkDataCluster
  {
    void Extend( long size );
    IBulkData CreateBulkData( long size );
  }
}

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository
{
  /// <summary>
  /// A repository of data objects.
  /// </summary>
  public interface IDataRepository
  {
  }
}

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels
{
  /// <summary>
  /// The definitions of attributes and object types of an information model.
  /// </summary>
  public interface IDataDictionary
  {
    /// <summary>The definition of the tag, or null.</summary>
    IDataAttributeDefinition this[uint tag] { get; }

    /// <summary>The attribute definitions, indexed by tag (the dictionary itself).</summary>
    IDataDictionary AttributeDefinition { get; }

    IDataObjectTypeDefinition GetObjectTypeDefinition( string objectType );
    bool HasObjectTypeDefinition( string objectType );
    IList AllAttributeDefinitions { get; }
  }

  public interface IDataAttributeDefinition
  {
    string Name { get; }

    /// <summary>The PMS representation.</summary>
    int Representation { get; }
    int DICOMRepresentation { get; }
  }

  public interface IDataObjectTypeDefinition
  {
    string Name { get; }
    IDataObjectTypeDefinition Super { get; }
  }

  public interface IGetDataDictionary
  {
    IDataDictionary Dictionary { get; }
  }

  public interface ISetDictionary
  {
    IDataDictionary Dictionary { set; }
  }
}

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer
{
  public interface IDataObjectInputStream
  {
    IDataObject ReadDataObject( Stream stream );
    IHierarchicalDataObject ReadHierarchicalDataObject( Stream stream );
    IPersistentDataObject ReadPersistentDataObject( Stream stream );
  }

  public interface IDataObjectInputTextReader
  {
    IDataObject ReadDataObject( TextReader reader );
    IHierarchicalDataObject ReadHierarchicalDataObject( TextReader reader );
  }

  public interface IDataObjectInputStreamCtl
  {
    /// <summary>Gives the representations that the input leaves out.</summary>
    IDataDictionary Dictionary { set; }
  }

  public interface IStreamSettings
  {
    /// <summary>False: bulk data attributes are streamed without their bytes.</summary>
    bool IsStreamingIBulkData { set; }
  }

  public interface IDataObjectOutputStream
  {
    void WriteDataObject( Stream stream, IDataObject dataObject );
    void WritePersistentDataObject( Stream stream, IPersistentDataObject dataObject );
  }

  public interface IDataObjectOutputTextWriter
  {
    void WriteDataObject( TextWriter writer, IDataObject dataObject );
    void WriteHierarchicalDataObject( TextWriter writer, IHierarchicalDataObject dataObject );
    void WritePersistentDataObject( TextWriter writer, IPersistentDataObject dataObject );
  }

  public interface IDataObjectOutputStreamCtl
  {
    IDataDictionary Dictionary { set; }
    bool IsUsingHexForBulk { set; }
    bool IsWritingAttributeNames { set; }
  }

  public interface IDataObjectOutputStreamSettings
  {
    bool IsWritingRepresentation { set; }
    bool IsWritingTagNumber { set; }
  }

  public interface IDataObjectOutputXMLWriter
  {
    string StyleSheet { set; }
    bool IsWritingDTD { set; }
  }
}
