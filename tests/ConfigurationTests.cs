/*
 * Tests the configuration access layer's repository definitions and the DICOM UID generator as
 * xUnit facts. Both facts read process-wide static state. The UID fact also re-initializes the
 * generator's prefix before it ends, so any UID read later in the same process starts with
 * "1.2.3.4.1.". The local system's 0x7E010015 value and the default UID prefix contain the same
 * digit string "466000000000".
 */
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Config;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dicom;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Dict = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary.Dictionary;
using DOT = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.DataObjectToolkit;

/// <summary>Configuration access and DICOM UIDs, in one class: both set DicomUIDGenerator's static prefix.</summary>
public class ConfigurationTests
{
  /// <summary>
  /// Tags of the repository-definition attributes that the fact below reads; the fact reads tag
  /// 0x7E010015 inline.
  /// </summary>
  private const uint RepositoryID = 0x7E010011, RepositoryLocation = 0x7E010012, HostName = 0x7E010013;

  [Fact]
  public void RepositoryDefinitionsAreReadOnlyAndNestedOnesToo()
  {
    Assert.NotNull( ConfigAccessLayer.ConfigurationRepository );
    // Assert.Same requires the layer to expose the very ConfigDictionary instance, not an equal
    // copy.
    Assert.Same( Dict.ConfigDictionary, ConfigAccessLayer.Dictionary );
    IDataObject localSystem = ConfigAccessLayer.LocalSystem;
    Assert.Equal( "LOCAL_SYSTEM", DOT.GetStringValue( localSystem, RepositoryID ) );
    Assert.Equal( "466000000000", DOT.GetStringValue( localSystem, 0x7E010015 ) );
    // The local-system definition is handed out without the write-access interface.
    Assert.False( localSystem is IDataObjectWriteAccess );
    IDataObject network = ConfigAccessLayer.LocalDICOMNetworkRepository;
    Assert.Equal( "LOCAL_DICOM_NETWORK", DOT.GetStringValue( network, RepositoryID ) );
    // The location is a data object nested inside the network definition, reached through its
    // RepositoryLocation attribute.
    IDataObject location = DOT.GetDataObjectValue( network, RepositoryLocation );
    Assert.Equal( "localhost", DOT.GetStringValue( location, HostName ) );
    Assert.True( location is IDataObjectReadAccess );
    // Nested definitions are read-only as well: the location has read access but no write access.
    Assert.False( location is IDataObjectWriteAccess );
    Assert.Equal( "RepositoryDefinition", ConfigAccessLayer.GetRepositoryDefinition( "LOCAL_SYSTEM" ).Type );
    // An unknown repository name throws FailException rather than returning null.
    Assert.Throws<FailException>( () => ConfigAccessLayer.GetRepositoryDefinition( "UNKNOWN" ) );
  }

  [Fact]
  public void DicomUIDsAreDistinctAndStartWithThePrefix()
  {
    string uid = DicomUIDGenerator.DicomUID;
    // Reading DicomUID leaves the generator initialized.
    Assert.True( DicomUIDGenerator.Initialized );
    // The expected default prefix is the root, the local-system digits, "1", the current process
    // id and a trailing dot. For process 4242 it ends in ".1.4242.".
    string prefix = "1.3.46.670589.5.0.8.466000000000.1." + System.Diagnostics.Process.GetCurrentProcess().Id + ".";
    Assert.StartsWith( prefix, uid );
    HashSet<string> uids = new HashSet<string>();
    for ( int i = 0; i < 2000; i++ )
    {
      uid = DicomUIDGenerator.DicomUID;
      Assert.StartsWith( prefix, uid );
      // HashSet.Add returns false for a duplicate, so each of the 2000 consecutive UIDs must be
      // new.
      Assert.True( uids.Add( uid ) );
    }
    // At least one of the generated UIDs has more than one component after the prefix.
    Assert.Contains( uids, u => u.Substring( prefix.Length ).Contains( '.' ) );
    // the time part counts UTC milliseconds since 1970, whatever the local time zone
    string zone = System.Environment.GetEnvironmentVariable( "TZ" );
    // The zone is switched to one far from UTC, and the cached zone data is cleared so that .NET
    // reads TZ again.
    System.Environment.SetEnvironmentVariable( "TZ", "Asia/Tokyo" );
    System.TimeZoneInfo.ClearCachedData();
    uid = DicomUIDGenerator.DicomUID;
    // The old zone is restored before the assertion, so a failing check does not leave the process
    // in Tokyo time.
    System.Environment.SetEnvironmentVariable( "TZ", zone );
    System.TimeZoneInfo.ClearCachedData();
    // The first component after the prefix, minus the current UTC milliseconds, must lie within
    // the last minute. A local Tokyo clock would be about 32,400,000 ms ahead and fail this check.
    Assert.InRange( long.Parse( uid.Substring( prefix.Length ).Split( '.' )[0] ) - System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -60000, 0 );
    // Init with root "1.2.3" and "4" gives UIDs that start with "1.2.3.4.1.".
    DicomUIDGenerator.Init( "1.2.3", "4" );
    Assert.StartsWith( "1.2.3.4.1.", DicomUIDGenerator.DicomUID );
    // A null second argument throws FailException, and the next line shows that the previous
    // prefix stays in force.
    Assert.Throws<FailException>( () => DicomUIDGenerator.Init( "1.2.3", null ) );
    Assert.StartsWith( "1.2.3.4.1.", DicomUIDGenerator.DicomUID );
  }
}
