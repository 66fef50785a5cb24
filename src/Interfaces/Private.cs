using System.Reflection;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Streamer
{
  public interface IPkgDataObjectOutputStreamCtl
  {
    /// <summary>False: bulk data attributes are written without their bytes.</summary>
    void WriteBulkValues( bool writeBulkValues );
  }
}

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject
{
  public interface IPkgDataObject
  {
    void Init( string type, IDataDictionary dictionary );

    /// <summary>Takes as type the nested object type that the dictionary (else its own) defines for the tag.</summary>
    void DeduceTypeFromTag( uint tag, IDataDictionary dictionaryOrNull );
  }

  public interface IPersistentDataObjectInit
  {
    string ROID { set; }
  }
}

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels
{
  public interface IPkgDataDictionaryFactory
  {
    /// <summary>Reads the model of the index file from searchDir, else from the fallback assembly's resources.</summary>
    IDataDictionary CreateDataDictionary( string searchDir, string indexFile, Assembly fallback );
  }

  /// <summary>
  /// A primary dictionary with secondaries, looked up in the order added.
  /// </summary>
  public interface IMultiDataDictionary : IDataDictionary
  {
    void Init( IDataDictionary primary );
    void AddSecondaryDataDictionary( IDataDictionary secondary );
    bool AlwaysUseSecondary { set; }
  }

  public interface IGetNestedObjectTypeDefinition
  {
    bool HasNestedObjectTypeDefinition( string objectType );
  }
}

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic
{
  public interface ISet<T>
  {
    bool Contains( T item );
  }
}

namespace Zentevik.EvvaVex.Private.Interfaces.Config.Setting
{
  public interface IConfigurationAccessLayer
  {
    IDataRepository ConfigurationRepository { get; }
    IDataDictionary Dictionary { get; }
    IDataObject GetRepositoryDefinition( string id );
    IDataObject LocalDICOMNetworkRepository { get; }
    IDataObject LocalSystem { get; }
  }
}
