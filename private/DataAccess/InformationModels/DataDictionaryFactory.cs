using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.InformationModels;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.DataAccess.InformationModels
{
  /// <summary>
  /// Reads information models. An index (.apf) lists one file a line, relative to its folder:
  /// attribute definitions (.dad), one a line: "0xGGGGEEEE Name PmsVR DicomVR [NestedObjectType]";
  /// object type definitions (.dotd), one a line: "Name [SuperName]".
  /// Each file is read from the search folder when it is there, else from the fallback assembly's resources.
  /// </summary>
  public class DataDictionaryFactory : IPkgDataDictionaryFactory
  {
    public IDataDictionary CreateDataDictionary( string searchDir, string indexFile, Assembly fallback )
    {
      string index = indexFile.Replace( '\\', '/' );
      string folder = index.Substring( 0, index.LastIndexOf( '/' ) + 1 );
      DataDictionary dictionary = new DataDictionary();
      foreach ( string fileName in ReadLines( searchDir, index, fallback ) )
      {
        if ( fileName.Trim().Length == 0 )
        {
          continue;
        }
        string file = folder + fileName.Trim().Replace( '\\', '/' );
        if ( file.EndsWith( DataAccessConstants.dataAttributeDefnFileExt, StringComparison.OrdinalIgnoreCase ) )
        {
          ReadDefinitions( searchDir, file, fallback, 4, 5, words => dictionary.Add(
            new DataAttributeDefinition( ParseTag( words[0] ), words[1], ParsePmsVR( words[2] ), ParseDicomVR( words[3] ),
              ( words.Length > 4 ) ? words[4] : null ) ) );
        }
        else if ( file.EndsWith( DataAccessConstants.dataObjectTypeDefnFileExt, StringComparison.OrdinalIgnoreCase ) )
        {
          ReadDefinitions( searchDir, file, fallback, 1, 2, words => dictionary.Add( words[0], ( words.Length > 1 ) ? words[1] : null ) );
        }
        else
        {
          throw new FailException( index + ": not a definition file: " + fileName );
        }
      }
      return dictionary;
    }//method CreateDataDictionary

    /// <summary>
    /// Hands each non-blank line of a definition file, split into words, to add.
    /// </summary>
    private static void ReadDefinitions( string searchDir, string file, Assembly fallback, int minWords, int maxWords, Action<string[]> add )
    {
      string[] lines = ReadLines( searchDir, file, fallback );
      for ( int i = 0; i < lines.Length; i++ )
      {
        string[] words = lines[i].Split( (char[])null, StringSplitOptions.RemoveEmptyEntries );
        if ( words.Length == 0 )
        {
          continue;
        }
        try
        {
          if ( ( words.Length < minWords ) || ( words.Length > maxWords ) )
          {
            throw new FormatException( "expected " + minWords + " to " + maxWords + " words" );
          }
          add( words );
        }
        catch ( Exception exception )
        {
          throw new FailException( file + ", line " + ( i + 1 ) + ": malformed definition '" + lines[i].Trim() + "': " + exception.Message, exception );
        }
      }
    }//method ReadDefinitions

    private static string[] ReadLines( string searchDir, string file, Assembly fallback )
    {
      if ( searchDir != null )
      {
        string path = Path.Combine( searchDir, file );
        if ( File.Exists( path ) )
        {
          return File.ReadAllLines( path );
        }
      }
      Stream stream = ( fallback == null ) ? null : fallback.GetManifestResourceStream( file );
      if ( stream == null )
      {
        throw new FailException( "Information model file not found: " + file );
      }
      using ( StreamReader reader = new StreamReader( stream ) )
      {
        return reader.ReadToEnd().Replace( "\r", "" ).Split( '\n' );
      }
    }//method ReadLines

    /// <summary>
    /// Gives the tag of its "0xGGGGEEEE" form.
    /// </summary>
    internal static uint ParseTag( string word )
    {
      if ( !word.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) || ( word.Length != 10 ) )
      {
        throw new FormatException( "tag is not 0xGGGGEEEE" );
      }
      return UInt32.Parse( word.Substring( 2 ), NumberStyles.HexNumber, CultureInfo.InvariantCulture );
    }

    /// <summary>
    /// Gives the PMS representation of its name in PMSValueRepresentationStrings ("-": not set).
    /// </summary>
    internal static int ParsePmsVR( string word )
    {
      int pmsVR = ParseVR( word, PMSValueRepresentationStrings.pmsVRInterfaceStrings, PMSValueRepresentationStrings.pmsVRListStrings, ValueRepresentation.PVR_LIST );
      if ( !VRStringUtil.IsValidPmsvR( pmsVR, true ) )
      {
        throw new FormatException( "invalid PMS representation " + word );
      }
      return pmsVR;
    }

    /// <summary>
    /// Gives the DICOM representation of its name in DicomValueRepresentationStrings ("-": not set).
    /// </summary>
    internal static int ParseDicomVR( string word )
    {
      int dicomVR = ParseVR( word, DicomValueRepresentationStrings.dicomVRStrings, DicomValueRepresentationStrings.dicomVRListStrings, ValueRepresentation.DVR_LIST );
      if ( !VRStringUtil.IsValidDicomVr( dicomVR, true ) )
      {
        throw new FormatException( "invalid DICOM representation " + word );
      }
      return dicomVR;
    }

    private static int ParseVR( string word, string[] names, string[] listNames, int listBase )
    {
      if ( word == "-" )
      {
        return ValueRepresentation.NOT_SET;
      }
      int index = Array.IndexOf( names, word );
      if ( index >= 0 )
      {
        return index;
      }
      index = Array.IndexOf( listNames, word );
      return ( index >= 0 ) ? listBase + index : (int)PmsRepresentation.Illegal;
    }
  }//class DataDictionaryFactory

  /// <summary>
  /// Gives an information model shipped in the toolkit's resources; the brokers of the model contexts serve it.
  /// </summary>
  public class InformationModelDictionary : IGetDataDictionary
  {
    private readonly string indexFile;
    private IDataDictionary dictionary;

    public InformationModelDictionary( string indexFile )
    {
      this.indexFile = indexFile;
    }

    public IDataDictionary Dictionary
    {
      get
      {
        lock ( this )
        {
          if ( dictionary == null )
          {
            dictionary = new DataDictionaryFactory().CreateDataDictionary( null, indexFile, InfoModelResourceLocator.assembly );
          }
          return dictionary;
        }
      }
    }
  }//class InformationModelDictionary
}//namespace
