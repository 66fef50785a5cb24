/*
 * Tests reading data dictionaries from model files and the lookups built on them. WriteModel
 * writes an index, an attribute file and a type file into a fresh temp folder. ReadModel turns
 * that into a small dictionary, which the other facts use for super-type chains, name lookups,
 * nested object types, representation checks and multi-dictionaries. Other facts check that errors
 * name the file and line, that reading falls back to resources, and that the shipped models load.
 */
using System;
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.InformationModels;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Utilities.Base;
using Dict = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary.Dictionary;

public class DictionaryTests
{
  /// <summary>
  /// Tags that ReadModel defines for the Items sequence and the Count attribute.
  /// </summary>
  internal const uint Items = 0x00110002, Count = 0x00110003;

  /// <summary>Writes a model of three attributes and three object types into a new folder.</summary>
  internal static string WriteModel( string attributes )
  {
    // A GUID in "N" form makes each folder unique, so models from different facts never share
    // files.
    string dir = Path.Combine( Path.GetTempPath(), "evvavex-" + Guid.NewGuid().ToString( "N" ) );
    Directory.CreateDirectory( Path.Combine( dir, "Models" ) );
    // The index names the attribute file and the type file; the blank line between them is
    // accepted when reading.
    File.WriteAllText( Path.Combine( dir, "Models", "TestIndex.apf" ), "Attributes.dad\n\nTypes.dotd\n" );
    File.WriteAllText( Path.Combine( dir, "Models", "Attributes.dad" ), attributes );
    // Each type line gives a type and then its super type: Leaf derives from Derived, which
    // derives from Base.
    File.WriteAllText( Path.Combine( dir, "Models", "Types.dotd" ), "Base\nDerived Base\nLeaf Derived\n" );
    return dir;
  }

  internal static IDataDictionary ReadModel()
  {
    // Attribute lines give tag, name, PMS type and DICOM representation, plus the nested type for
    // a sequence; "US;SS" gives two representations. The index path is given with a backslash and
    // no extension here, while other facts use "/" and ".apf".
    return Dict.ReadDataDictionary( WriteModel( "0x00110001 DICOM_Study_Code IString LO\n" +
      "0x00110002 Items IDataObjectArray SQ TestItem\n\n0x00110003 Count IUInt16 US;SS\n" ), @"Models\TestIndex", null );
  }

  [Fact]
  public void ReadDataDictionaryReadsAttributesAndObjectTypesFromAFolder()
  {
    IDataDictionary dictionary = ReadModel();
    Assert.Equal( "Items", dictionary[Items].Name );
    Assert.Same( dictionary[Count], dictionary.AttributeDefinition[Count] );
    // Count reads as PMS representation 3, and its "US;SS" pair as DICOM representation 1001.
    Assert.Equal( 3, dictionary[Count].Representation );
    Assert.Equal( 1001, dictionary[Count].DICOMRepresentation );
    Assert.Equal( 3, dictionary.AllAttributeDefinitions.Count );
    // An unknown tag gives null rather than throwing, as does a null dictionary in the type lookup
    // below.
    Assert.Null( dictionary[0x00110004] );
    Assert.Equal( "Base", Dict.GetObjectTypeDefinition( "Derived", dictionary ).Super.Name );
    Assert.Null( Dict.GetObjectTypeDefinition( "Derived", null ) );
  }

  [Fact]
  public void SuperTypesAreFollowedToTheTop()
  {
    IDataDictionary dictionary = ReadModel();
    // Super links are followed up to the top; an unknown type name is returned unchanged.
    Assert.Equal( "Base", Dict.GetTopSuperObjectType( "Leaf", dictionary ) );
    Assert.Equal( "Unknown", Dict.GetTopSuperObjectType( "Unknown", dictionary ) );
    Assert.Equal( "Base", Dict.GetTopSuperObjectTypeDef( dictionary.GetObjectTypeDefinition( "Leaf" ) ).Name );
    Assert.True( Dict.ObjectTypeIsKindOf( "Leaf", "Base", dictionary ) );
    // Kind-of is reflexive and one-way: Leaf is a kind of Base, but not the reverse.
    Assert.True( Dict.ObjectTypeIsKindOf( "Leaf", "Leaf", dictionary ) );
    Assert.False( Dict.ObjectTypeIsKindOf( "Base", "Leaf", dictionary ) );
  }

  [Fact]
  public void AttributeDefinitionsAreFoundByNameTagNameAndExpensiveFallback()
  {
    IDataDictionary dictionary = ReadModel();
    Assert.Equal( "DICOM_Study_Code", Dict.GetAttributeDefinition( "DICOM_Study_Code", dictionary, false ).Name );
    // A name of the form "T" plus the hex tag finds the attribute by tag.
    Assert.Equal( "Count", Dict.GetAttributeDefinition( "T0x00110003", dictionary, false ).Name );
    // Without the fallback a loose name fails. With it, "studycode", "study_code " and
    // "DICOMSTUDYCODE" all match DICOM_Study_Code despite differences in case, underscores,
    // trailing space and the DICOM prefix.
    Assert.Null( Dict.GetAttributeDefinition( "studycode", dictionary, false ) );
    Assert.Equal( "DICOM_Study_Code", Dict.GetAttributeDefinition( "studycode", dictionary, true ).Name );
    Assert.Equal( "DICOM_Study_Code", Dict.GetAttributeDefinition( "study_code ", dictionary, true ).Name );
    Assert.Equal( "DICOM_Study_Code", Dict.GetAttributeDefinition( "DICOMSTUDYCODE", dictionary, true ).Name );
    Assert.Null( Dict.GetAttributeDefinition( "Items", null, true ) );

    // threads looking up names in more dictionaries than the caches hold
    IDataDictionary[] dictionaries = new IDataDictionary[16];
    for ( int i = 0; i < dictionaries.Length; i++ )
    {
      dictionaries[i] = Dict.CombineDictionaries( dictionary, Dict.DICOMDictionary );
    }
    // 50000 parallel lookups alternate between an exact name and a fallback name. A failing Assert
    // inside the loop surfaces as an exception from Parallel.For and fails the fact.
    System.Threading.Tasks.Parallel.For( 0, 50000, i =>
      Assert.Equal( "DICOM_Study_Code", Dict.GetAttributeDefinition( ( i % 2 == 0 ) ? "DICOM_Study_Code" : "studycode", dictionaries[i % 16], true ).Name ) );
  }

  [Fact]
  public void NestedObjectTypesAreThoseOfDataObjectAttributes()
  {
    IDataDictionary dictionary = ReadModel();
    // A nested object type is one named by a sequence attribute, like TestItem. A declared type
    // such as Derived, an unknown name and an empty name do not count.
    Assert.True( Dict.IsNestedObjectType( "TestItem", dictionary ) );
    Assert.False( Dict.IsNestedObjectType( "Derived", dictionary ) );
    Assert.False( Dict.IsNestedObjectType( "Unknown", dictionary ) );
    Assert.False( Dict.IsNestedObjectType( "", dictionary ) );
    Assert.True( Dict.IsNestedObjectType( "ReferencedImageItem", Dict.CompleteMultiDictionary ) );
  }

  [Fact]
  public void MalformedLinesAndInvalidRepresentationsFailNamingFileAndLine()
  {
    FailException fail = Assert.Throws<FailException>( () => Dict.ReadDataDictionary(
      WriteModel( "0x00110001 Code IString LO\n0x0011002 Short IString LO\n" ), "Models/TestIndex.apf", null ) );
    Assert.Contains( "Models/Attributes.dad, line 2", fail.Message );
    fail = Assert.Throws<FailException>( () => Dict.ReadDataDictionary(
      WriteModel( "0x00110001 Code IText LO\n" ), "Models/TestIndex.apf", null ) );
    Assert.Contains( "line 1", fail.Message );
    Assert.Throws<FailException>( () => Dict.ReadDataDictionary( WriteModel( "0x00110001 Code IString XX\n" ), "Models/TestIndex.apf", null ) );
    Assert.Throws<FailException>( () => Dict.ReadDataDictionary( WriteModel( "0x00110001 Code\n" ), "Models/TestIndex.apf", null ) );
    Assert.Throws<FailException>( () => Dict.ReadDataDictionary( Path.GetTempPath(), "Models/Missing.apf", null ) );
  }

  [Fact]
  public void ReadDataDictionaryFallsBackFromTheFolderToTheResources()
  {
    // The temp folder lacks the index, so it is read from the given assembly's resources.
    IDataDictionary dictionary = Dict.ReadDataDictionary( Path.GetTempPath(), @"InformationModels\Dicom\DicomDataDictionaryIndex.apf",
      InfoModelResourceLocator.assembly );
    Assert.Equal( "PatientName", dictionary[0x00100010].Name );
  }

  [Fact]
  public void EveryShippedModelLoads()
  {
    Assert.Equal( "Rows", Dict.DICOMDictionary[0x00280010].Name );
    foreach ( IDataDictionary dictionary in new[] { Dict.PIIMDictionary, Dict.ConfigDictionary, Dict.AuditDictionary,
      Dict.FSIMDictionary, Dict.UserInformationDictionary, Dict.PIMDictionary, Dict.ApimDictionary, Dict.AfimDictionary,
      Dict.DataHandlingDictionary, Dict.ExportDictionary } )
    {
      Assert.NotNull( dictionary );
    }
    // A data-dictionary getter from the DICOM broker leads to the DICOM dictionary; a plain string
    // has no dictionary and gives null.
    Assert.Same( Dict.DICOMDictionary, Dict.GetDictionary( BrokerUtilities.GetBroker( "DICOM" ).CreateInstanceFromCache( "IGetDataDictionary" ) ) );
    Assert.Null( Dict.GetDictionary( "no getter" ) );
  }

  [Fact]
  public void MultiDictionariesLookUpThePrimaryThenTheSecondaries()
  {
    IDataDictionary own = ReadModel();
    // The primary is searched first, then the secondaries, for both attributes and object types.
    IDataDictionary combined = Dict.CombineDictionaries( own, Dict.DICOMDictionary );
    Assert.Equal( "Items", combined[Items].Name );
    Assert.Equal( "PatientID", combined[0x00100020].Name );
    Assert.Equal( "Base", combined.GetObjectTypeDefinition( "Derived" ).Super.Name );
    Assert.Equal( "PatientID", Dict.GetAttributeDefinition( "PatientID", combined, false ).Name );
    Assert.Equal( "PatientName", Dict.GetAttributeDefinition( "PatientName", Dict.PIIMDICOMDictionary, false ).Name );
    Assert.Equal( "HostName", Dict.GetAttributeDefinition( "HostName", Dict.PIMMultiDictionary, false ).Name );
    // When the primary renames a tag, the secondary's name for that tag is no longer found.
    IDataDictionary renaming = Dict.CombineDictionaries( Dict.ReadDataDictionary(
      WriteModel( "0x00100010 OwnPatientName IString PN\n" ), "Models/TestIndex.apf", null ), Dict.DICOMDictionary );
    Assert.Equal( "OwnPatientName", Dict.GetAttributeDefinition( "OwnPatientName", renaming, false ).Name );
    Assert.Null( Dict.GetAttributeDefinition( "PatientName", renaming, false ) );
    // Combining with null on either side returns the other dictionary itself.
    Assert.Same( own, Dict.CombineDictionaries( own, null ) );
    Assert.Same( own, Dict.CombineDictionaries( null, own ) );
    Assert.Equal( "PatientName", Dict.PIIMDICOMDictionary[0x00100010].Name );
    Assert.Equal( "PatientName", Dict.PIMMultiDictionary[0x00100010].Name );
  }

  [Fact]
  public void CompleteMultiDictionarySpansAllModels()
  {
    IDataDictionary complete = Dict.CompleteMultiDictionary;
    Assert.Equal( "StudyInstanceUID", complete[0x0020000D].Name );
    Assert.Equal( "StudyInstanceUID", Dict.GetAttributeDefinition( "StudyInstanceUID", complete, false ).Name );
    // SearchAttributeDefinition finds Modality even though the small model lacks it.
    Assert.Equal( "Modality", Dict.SearchAttributeDefinition( 0x00080060, ReadModel() ).Name );
    // With true a known tag gives its name and an unknown one the "tag (gggg,eeee)" form in
    // lower-case hex; with false the numeric form is used even for a known tag.
    Assert.Equal( "Modality", Dict.GetTagName( 0x00080060, null, true ) );
    Assert.Equal( "tag (0x0009,0x00ab)", Dict.GetTagName( 0x000900AB, null, true ) );
    Assert.Equal( "tag (0x0008,0x0060)", Dict.GetTagName( 0x00080060, null, false ) );
  }

  [Fact]
  public void RepresentationsAreTakenAndCheckedAgainstTheDictionary()
  {
    IDataDictionary dictionary = ReadModel();
    // Count's representations come from the small model. An undefined tag, or a null dictionary,
    // gives NotUsed.
    Assert.Equal( PmsRepresentation.UInt16, Representation.GetPMSValueRepresentation( Count, dictionary ) );
    Assert.Equal( DicomRepresentation.US_SS, Representation.GetDICOMValueRepresentation( Count, dictionary ) );
    Assert.Equal( PmsRepresentation.NotUsed, Representation.GetPMSValueRepresentation( 0x00110009, dictionary ) );
    Assert.Equal( DicomRepresentation.NotUsed, Representation.GetDICOMValueRepresentation( Count, null ) );
    // For Count, PMS 3 passes with DICOM 18 but not with 13, and PMS 4 fails. With a null
    // dictionary the check fails, while a tag absent from the dictionary passes.
    Assert.True( VRStringUtil.CheckVR( Count, 3, 18, dictionary ) );
    Assert.False( VRStringUtil.CheckVR( Count, 3, 13, dictionary ) );
    Assert.False( VRStringUtil.CheckVR( Count, 4, 24, dictionary ) );
    Assert.False( VRStringUtil.CheckVR( 0x00100010, 1, -1, null ) );
    Assert.True( VRStringUtil.CheckVR( 0x00099999, 1, 24, dictionary ) );
  }
}
