using System.IO;
using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dicom;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
  /// <summary>
  /// Reads the repository definitions from the configuration file next to the toolkit assembly (in the data object
  /// text form, with the CONFIG dictionary) and initialises the DICOM UID generator from LOCAL_SYSTEM.
  /// </summary>
  public class ConfigurationAccessLayer : IConfigurationAccessLayer
  {
    /// <summary>The configuration file, next to the toolkit assembly.</summary>
    public const string ConfigurationFileName = "EvvaVexConfiguration.txt";

    private const string LocalSystemID = "LOCAL_SYSTEM";
    private const string LocalDICOMNetworkID = "LOCAL_DICOM_NETWORK";
    private const uint RepositoryDefinitionsTag = 0x7E010010;
    private const uint RepositoryIDTag = 0x7E010011;
    private const uint ImplementationClassUIDTag = 0x00020012;
    private const uint EquipmentDeviceSerialNumberTag = 0x7E010015;

    private readonly ConfigurationRepositoryObject repository;

    /// <summary>
    /// Creates the configuration access layer; ConfigAccessLayer calls it by reflection.
    /// </summary>
    public static IConfigurationAccessLayer NewInstance()
    {
      return new ConfigurationAccessLayer();
    }

    public ConfigurationAccessLayer()
    {
      string file = Path.Combine( Path.GetDirectoryName( typeof( ConfigurationAccessLayer ).Assembly.Location ), ConfigurationFileName );
      using ( System.IO.Stream stream = File.OpenRead( file ) )
      {
        repository = new ConfigurationRepositoryObject( DataObjectTextStream.ReadDataObjectsFromTextStream( stream, Dictionary ) );
      }
      IDataObject localSystem = LocalSystem;
      DicomUIDGenerator.Init( DataObjectToolkit.GetStringValue( localSystem, ImplementationClassUIDTag ),
        DataObjectToolkit.GetStringValue( localSystem, EquipmentDeviceSerialNumberTag ) );
    }

    public IDataRepository ConfigurationRepository
    {
      get { return repository; }
    }

    public IDataDictionary Dictionary
    {
      get { return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.ConfigDictionary; }
    }

    /// <summary>
    /// The definition of the repository with the ID; a FailException for an unknown ID.
    /// </summary>
    public IDataObject GetRepositoryDefinition( string id )
    {
      foreach ( IDataObject definition in DataObjectToolkit.GetDataObjectArrayValue( repository.Configuration, RepositoryDefinitionsTag, new IDataObject[0] ) )
      {
        if ( DataObjectToolkit.GetStringValue( definition, RepositoryIDTag ) == id )
        {
          return definition;
        }
      }
      throw new FailException( "Unknown repository " + id + " in " + ConfigurationFileName );
    }

    public IDataObject LocalDICOMNetworkRepository
    {
      get { return GetRepositoryDefinition( LocalDICOMNetworkID ); }
    }

    public IDataObject LocalSystem
    {
      get { return GetRepositoryDefinition( LocalSystemID ); }
    }

    /// <summary>
    /// The configuration repository: the configuration data object holding the repository definitions.
    /// </summary>
    private sealed class ConfigurationRepositoryObject : IDataRepository
    {
      internal ConfigurationRepositoryObject( IDataObject configuration )
      {
        Configuration = configuration;
      }

      internal IDataObject Configuration { get; private set; }
    }
  }//class ConfigurationAccessLayer
}//namespace
